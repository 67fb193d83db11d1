/*
 * Offers a back command: ".." pops one Shell level, and a parameter like "?x=1" is appended as a
 * query for the page returned to.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Xamarin.Forms;

namespace DocScanner.ViewModels
{
	public class ImageEditorViewModel : BaseViewModel
	{
        public ICommand GoBack { get; set; }

        public ImageEditorViewModel()
		{
            GoBack = new AsyncCommand<string>(NavigateBack);
        }

        public async Task NavigateBack(string param = "")
        {
            await Shell.Current.GoToAsync(".." + param);
        }

    }
}
