/*
 * Defines what each wizard page supplies: next and previous page numbers, the Next-button text,
 * and init, validation and cancel hooks that take the shared WizardContext.
 */
namespace ConnectionChecker
{
	internal interface IWizardPage
	{
		int GetNextPage();
		int GetPreviousPage();
		string GetNextButtonText();
		void InitPage(IWizard wizard, WizardContext context);
		void Validate(WizardContext context);
		void Cancel(WizardContext context);
	}
}
