/*
 * Input to SendMailOnNOCSubmission: ERP code, response type and login id.
 */
namespace NonObjectionCertificateCL
{
    public class ReplyJSON
    {
        public string ERPCode { get; set; }
        public int ResponseType { get; set; }

        public string LoginId { get; set; }
    }
}
