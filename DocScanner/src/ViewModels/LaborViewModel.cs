/*
 * Presents five labor areas and routes each to its Shell page for one company. Every handler
 * follows the same gate: it reads a per-user rule by key and navigates only when that rule equals
 * exactly 1, passing the company as the Company query parameter; any other value shows a localized
 * not-allowed alert and stays on the page.
 */
using DocScanner.Views;
using MvvmHelpers;
using MvvmHelpers.Commands;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DocScanner.ViewModels
{
	public class LaborViewModel : BaseViewModel
	{
		public ICommand CompensationCommand { get; set; }
		public ICommand CostAllocationCommand { get; set; }
		public ICommand PayrollCommand { get; set; }
		public ICommand ScorecardCommand { get; set; }
		public ICommand WageGapCommand { get; set; }

		public LaborViewModel()
		{
			// Each handler receives the bound command parameter as its company identifier.
			CompensationCommand = new AsyncCommand<string>(GoToCo);
			CostAllocationCommand = new AsyncCommand<string>(GoToCa);
			PayrollCommand = new AsyncCommand<string>(GoToPr);
			ScorecardCommand = new AsyncCommand<string>(GoToSc);
			WageGapCommand = new AsyncCommand<string>(GoToWg);
		}

		public async Task GoToCo(string Company)
        {
            // Rule 1 with company 7 routes to "compensation?Company=7"; a rule of 0 or 2 shows the
            // alert.
            if (App.User.Rules["labor.worker-compensations"] == 1)
            {
                string targetRoute = $"compensation?Company=" + Company;
                await Shell.Current.GoToAsync(targetRoute);
            }
            else
            {
                Shell.Current.DisplayAlert(Properties.Resources.Alert, Properties.Resources.NotAllowed, Properties.Resources.OK);
            }
		}

		public async Task GoToCa(string Company)
        {
            // Keyed on the cost-allocation rule; the route segment is "callocation", which differs
            // from the rule name.
            if (App.User.Rules["labor.cost-allocation"] == 1)
            {
                string targetRoute = $"callocation?Company=" + Company;
                await Shell.Current.GoToAsync(targetRoute);
            }
            else
            {
                Shell.Current.DisplayAlert(Properties.Resources.Alert, Properties.Resources.NotAllowed, Properties.Resources.OK);
            }
		}

		public async Task GoToPr(string Company)
        {
            // The payslips rule guards the payroll route, so rule and route names differ here too.
            if (App.User.Rules["labor.payslips"] == 1)
            {
                string targetRoute = $"payroll?Company=" + Company;
                await Shell.Current.GoToAsync(targetRoute);
            }
            else
            {
                Shell.Current.DisplayAlert(Properties.Resources.Alert, Properties.Resources.NotAllowed, Properties.Resources.OK);
            }
		}
		
		public async Task GoToSc(string Company)
        {
            // Scorecard and wage-gap share this shape, differing only in rule key and route.
            if (App.User.Rules["labor.scorecard"] == 1)
            {
                string targetRoute = $"scorecard?Company=" + Company;
                await Shell.Current.GoToAsync(targetRoute);
            }
            else
            {
                Shell.Current.DisplayAlert(Properties.Resources.Alert, Properties.Resources.NotAllowed, Properties.Resources.OK);
            }
		}
		
		public async Task GoToWg(string Company)
        {
            if (App.User.Rules["labor.wage-gap"] == 1)
            {
                string targetRoute = $"wagegap?Company=" + Company;
                await Shell.Current.GoToAsync(targetRoute);
            }
            else
            {
                Shell.Current.DisplayAlert(Properties.Resources.Alert, Properties.Resources.NotAllowed, Properties.Resources.OK);
            }
		}
	}
}
