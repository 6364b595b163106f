/*
 * Makes sure, once per application domain, that the membership store exists before the first
 * action carrying this filter runs. Each action asks LazyInitializer for the shared nested
 * initializer. Only the first successful call runs its constructor, which turns off Entity
 * Framework's database initializer for UsersContext, creates the database if it is absent, and
 * binds WebSecurity to the UserProfile table's UserId and UserName columns.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Threading;
using System.Web.Mvc;
using JALTELIO.Models;
using WebMatrix.WebData;

namespace JALTELIO.Filters
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public sealed class InitializeSimpleMembershipAttribute : ActionFilterAttribute {
        /// <summary>
        /// These are shared by every instance and action. LazyInitializer sets the flag under the
        /// lock, and if the constructor throws, the flag stays false, so the next action tries
        /// again.
        /// </summary>
        private static SimpleMembershipInitializer _initializer;
        private static bool _isInitialized;
        private static object _initializerLock = new object();

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // Ensure ASP.NET Simple Membership is initialized only once per app start
            LazyInitializer.EnsureInitialized(ref _initializer, ref _isInitialized, ref _initializerLock);
        }

        private class SimpleMembershipInitializer
        {
            public SimpleMembershipInitializer()
            {
                Database.SetInitializer<UsersContext>(null);

                try
                {
                    using (var context = new UsersContext())
                    {
                        if (!context.Database.Exists())
                        {
                            // Create the SimpleMembership database without Entity Framework migration schema
                            ((IObjectContextAdapter)context).ObjectContext.CreateDatabase();
                        }
                    }

                    WebSecurity.InitializeDatabaseConnection("DefaultConnection", "UserProfile", "UserId", "UserName", autoCreateTables: true);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException("The ASP.NET Simple Membership database could not be initialized. For more information, please see http://go.microsoft.com/fwlink/?LinkId=256588", ex);
                }
            }
        }
    }
}
