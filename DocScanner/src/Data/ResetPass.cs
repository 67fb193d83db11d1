/*
 * Holds the fields of a password change request as a bindable view model. Each setter goes through
 * SetProperty, which notifies listeners only when the value actually changes. Platform and Version
 * are read from the device and app on every get, so they have no backing field.
 */
using MvvmHelpers;
using System;
using Xamarin.Essentials;

namespace DocScanner.Data
{
    public class ResetPass : BaseViewModel
    {
        public string Nif 
        { 
            get => _nif; 
            set => SetProperty(ref _nif, value); 
        }

        public int? Company_id 
        { get => _companyId; 
            set => SetProperty(ref _companyId, value); 
        }

        public string NewPass 
        { get => _newPass; 
            set => SetProperty(ref _newPass, value); 
        }

        public string OldPass 
        { get => _oldPass; 
            set => SetProperty(ref _oldPass, value); 
        }


        public string Platform
        {
            get
            {
                return DeviceInfo.Platform.ToString();
            }
        }

        public string Version
        {
            get
            {
                return AppInfo.VersionString;
            }
        }

        private int? _companyId;
        private string _nif;
        private string _newPass;
        private string _oldPass;
    }
}
