<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvaluationDetails" %>
<!DOCTYPE html>
<html>
<head>
    <title>Evaluation Details</title>
    <script type="text/javascript">
        // Keeps a comment box to its most characters (the code-behind's onkeyDown names it).
        function checkTextAreaMaxLength(box, e, max) {
            var key = e.keyCode || e.which;
            if (box.value.length >= parseInt(max) && key != 8 && key != 46) return false;
            return true;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <div id="divErrorMsg" runat="server" visible="false"><asp:Label ID="lblErrorMsg" runat="server" /></div>
        <div id="divMsg" runat="server"><asp:Label ID="lblMsg" runat="server" /></div>
        <div id="divExecutive" runat="server" visible="false"><asp:Label ID="lblExecutive" runat="server" /></div>
        <table>
            <tr id="trAvg" runat="server"><td><asp:Label ID="lblAvg" runat="server" /></td></tr>
        </table>
        <asp:CheckBox ID="chkNApplicable" runat="server" Text="Not Applicable" Visible="false" AutoPostBack="true" OnCheckedChanged="chkNApplicable_CheckedChanged" />
        <asp:Label ID="lblFinalMessage" runat="server" />
        <asp:Wizard ID="Wizard1" runat="server" DisplaySideBar="false" OnNextButtonClick="Wizard1_NextButtonClick" OnPreviousButtonClick="Wizard1_PreviousButtonClick" OnFinishButtonClick="Wizard1_FinishButtonClick">
            <WizardSteps>
                <%-- Every control of this step has its own ID and no text stands between them: Mono's Wizard builds its
                     table again when the code adds its steps, numbering its unnamed controls afresh, which would repeat
                     the numbers this step's unnamed controls already hold. --%>
                <asp:WizardStep ID="stepStart" runat="server" Title="Start"><table id="tblStart" runat="server"><tr id="trNewEvaluation" runat="server"><td id="tdNewEvaluation" runat="server"><asp:Button ID="btnAddNew" runat="server" Text="New Evaluation" CausesValidation="false" OnClick="btnAddNew_Click" /></td></tr><tr id="trEditEvaluation" runat="server"><td id="tdEditEvaluation" runat="server"><asp:Button ID="btnEdit" runat="server" Text="Edit Evaluation" CausesValidation="false" OnClick="btnEdit_Click" /></td></tr><tr id="trEdit" runat="server" visible="false"><td id="tdEdit" runat="server"><asp:DropDownList ID="ddlExecutive" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlExecutive_SelectedIndexChanged" /></td></tr><tr id="trEditDate" runat="server" visible="false"><td id="tdEditDate" runat="server"><asp:DropDownList ID="ddlEvaluationDate" runat="server" /></td></tr><tr id="trEditButton" runat="server" visible="false"><td id="tdEditButton" runat="server"><asp:Button ID="btnEditEvaluation" runat="server" Text="Edit" CausesValidation="false" OnClick="btnEditEvaluation_Click" /></td></tr></table></asp:WizardStep>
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
