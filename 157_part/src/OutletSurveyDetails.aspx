<%@ Page Language="C#" AutoEventWireup="true" Inherits="OutletSurveyDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>Outlet Survey Details</title>
    <script type="text/javascript">
        // Keeps a comment box to its most characters (the code-behind's onkeyDown names it).
        function checkTextAreaMaxLength(box, e, max) {
            var key = e.keyCode || e.which;
            if (box.value.length >= parseInt(max) && key != 8 && key != 46) return false;
            return true;
        }
        // The survey's place, as "latitude-longitude", for the code-behind's HfLongLat.
        if (navigator.geolocation) navigator.geolocation.getCurrentPosition(function (p) {
            var f = document.getElementById('HfLongLat');
            if (f) f.value = p.coords.latitude + '-' + p.coords.longitude;
        });
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="HfLongLat" runat="server" />
        <div id="divErrorMsg" runat="server" visible="false"><asp:Label ID="lblErrorMsg" runat="server" /></div>
        <div id="divMsg" runat="server"></div>
        <div id="divExecutive" runat="server" visible="false"><asp:Label ID="lblExecutive" runat="server" /></div>
        <table>
            <tr id="trAvg" runat="server" visible="false"><td></td></tr>
        </table>
        <asp:CheckBox ID="chkNApplicable" runat="server" Text="Not Applicable" Visible="false" AutoPostBack="true" OnCheckedChanged="chkNApplicable_CheckedChanged" />
        <asp:Label ID="lblFinalMessage" runat="server" />
        <asp:Wizard ID="Wizard1" runat="server" DisplaySideBar="false" OnNextButtonClick="Wizard1_NextButtonClick" OnPreviousButtonClick="Wizard1_PreviousButtonClick" OnFinishButtonClick="Wizard1_FinishButtonClick">
            <WizardSteps>
                <%-- Every control of this step has its own ID and no text stands between them (as 101's EvaluationDetails:
                     Mono's Wizard numbers its unnamed controls afresh when the code adds its steps). --%>
                <asp:WizardStep ID="stepStart" runat="server" Title="Start"><table id="tblStart" runat="server"><tr id="trNewEvaluation" runat="server"><td id="tdNewEvaluation" runat="server"><asp:Button ID="btnAddNew" runat="server" Text="New Survey" CausesValidation="false" OnClick="btnAddNew_Click" /></td></tr><tr id="trEditEvaluation" runat="server"><td id="tdEditEvaluation" runat="server"><asp:Button ID="btnEdit" runat="server" Text="Edit Survey" CausesValidation="false" OnClick="btnEdit_Click" /></td></tr><tr id="trEdit" runat="server" visible="false"><td id="tdEdit" runat="server"><asp:DropDownList ID="ddlOutlet" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlOutlet_SelectedIndexChanged" /></td></tr><tr id="trEditDate" runat="server" visible="false"><td id="tdEditDate" runat="server"><asp:DropDownList ID="ddlOutletDate" runat="server" /></td></tr><tr id="trEditButton" runat="server" visible="false"><td id="tdEditButton" runat="server"><asp:Button ID="btnEditEvaluation" runat="server" Text="Edit" CausesValidation="false" OnClick="btnEditEvaluation_Click" /></td></tr></table></asp:WizardStep>
            </WizardSteps>
            <StartNavigationTemplate>
                <asp:Button ID="StepNextButton" runat="server" CommandName="MoveNext" Text="Next" />
            </StartNavigationTemplate>
            <StepNavigationTemplate>
                <asp:Button ID="StepPreviousButton" runat="server" CommandName="MovePrevious" Text="Previous" CausesValidation="false" />
                <asp:Button ID="StepNextButton" runat="server" CommandName="MoveNext" Text="Next" />
            </StepNavigationTemplate>
            <FinishNavigationTemplate>
                <asp:Button ID="FinishPreviousButton" runat="server" CommandName="MovePrevious" Text="Previous" CausesValidation="false" />
                <asp:Button ID="FinishButton" runat="server" CommandName="MoveComplete" Text="Finish" />
            </FinishNavigationTemplate>
        </asp:Wizard>
    </form>
</body>
</html>
