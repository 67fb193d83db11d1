/*
 * Builds the tab set of a company's main page from values passed in as Shell navigation query
 * parameters. The Company and Licenses setters forward their values to the MainpageViewModel held
 * as BindingContext. The Rol setter then reads the company back from that view model to choose
 * which tabs to add, so Company must reach the view model before Rol is set. License checks use
 * the dictionary loaded in the constructor from App.User.Licenses. Tabs are added only while the
 * page has none, so the first role applied decides the layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocScanner.Views.Main.Company;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DocScanner.Views.Main.Company
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    
    [QueryProperty(nameof(Company), nameof(Company))]
    [QueryProperty(nameof(Rol), nameof(Rol))]
    [QueryProperty(nameof(Licenses), nameof(Licenses))]
    
    public partial class Mainpage : TabbedPage
    {
        private string _company;
        private string _rol;

        /// <summary>
        /// Backing store for the Licenses getter, filled only by the constructor.
        /// </summary>
        private Dictionary<string, int> _licenses;
        private Array LicensesArray;

        /// <summary>
        /// The getter returns the dictionary loaded from App.User, while the setter only forwards
        /// the navigation value to the view model and leaves _licenses unchanged.
        /// </summary>
        public Dictionary<string, int> Licenses 
        {
            get => _licenses;
            set
            {
                ((ViewModels.MainpageViewModel)BindingContext).Licenses = value;
            }
        }

        public string Company
        {
            get => _company;
            set
            {
                ((ViewModels.MainpageViewModel)BindingContext).Company = Uri.UnescapeDataString(value);
                // The title is looked up in App.User.Companies with the raw query value, not the
                // unescaped one stored in the view model.
                this.Title = App.User.Companies[value];
            }
        }
        public string Rol
        {
            set 
            {
                ((ViewModels.MainpageViewModel)BindingContext).Rol = _rol = Uri.UnescapeDataString(value); 

                LicensesArray = this.Licenses.ToArray();

                // Role values other than "admin", "", "worker" and "mixed" add no tabs.
                switch (_rol)
                {
                    case "admin":
                    case "":
                        // The empty role is treated the same as admin. This branch needs the key
                        // "SUITELOOP:DRARALIA:" followed by the unescaped company, and without it
                        // the page gets no tabs. For company "Acme" the key is
                        // "SUITELOOP:DRARALIA:Acme".
                        if (Licenses.ContainsKey("SUITELOOP:DRARALIA:" + ((ViewModels.MainpageViewModel)BindingContext).Company) && this.Children.Count.Equals(0))
                        {
                            this.Children.Add(new KPIs(((ViewModels.MainpageViewModel)BindingContext).Company)
                            {
                                
                            });
                            this.Children.Add(new DocumentManagement()
                            {
                                
                            });
                            this.Children.Add(new Add(((ViewModels.MainpageViewModel)BindingContext).Company)
                            {
                                
                            });
                            this.Children.Add(new Accounting()
                            {
                                
                            });

                            // Check ERP license:
                            if (Licenses["SUITELOOP:DRARALIA:" + ((ViewModels.MainpageViewModel)BindingContext).Company] == 1)
                            {
                                // A value of 1 adds the web view tab, 0 adds Billing instead, and
                                // any other value adds neither. With 1 the tabs are KPIs,
                                // DocumentManagement, Add, Accounting, DRARALIAWebView and Labor.
                                this.Children.Add(new DRARALIAWebView(((ViewModels.MainpageViewModel)BindingContext).Company)
                                {
                                    
                                });
                            }
                            else
                            {
                                if (Licenses["SUITELOOP:DRARALIA:" + ((ViewModels.MainpageViewModel)BindingContext).Company] == 0)
                                {
                                    this.Children.Add(new Billing()
                                    {
                                        
                                    });
                                }
                            }
                            this.Children.Add(new Labor()
                            {
                                
                            });
                        }

                        break;

                    case "worker":
                        // Workers get three tabs, and no license entry is consulted.
                        if (this.Children.Count.Equals(0))
                        {
                            this.Children.Add(new WorkerDocManagement(((ViewModels.MainpageViewModel)BindingContext).Company)
                            {
                                
                            });
                            this.Children.Add(new WorkerPayload(((ViewModels.MainpageViewModel)BindingContext).Company)
                            {
                                
                            });
                            this.Children.Add(new KairosHRLink()
                            {
                                
                            });
                        }
                        break;

                    // Mixed combines the admin tabs with the worker's WorkerPayload tab. Unlike
                    // the admin branch, there is no ContainsKey check here, so the license key is
                    // read directly, and Dictionary's indexer throws KeyNotFoundException when the
                    // key is absent.
                    case "mixed":
                        if (this.Children.Count.Equals(0))
                        {
                            this.Children.Add(new KPIs(((ViewModels.MainpageViewModel)BindingContext).Company)
                            {
                                
                            });
                            this.Children.Add(new DocumentManagement()
                            {
                                
                            });
                            this.Children.Add(new Add(((ViewModels.MainpageViewModel)BindingContext).Company)
                            {
                                
                            });
                            this.Children.Add(new Accounting()
                            {
                                
                            });

                            // Check ERP license:
                            if (Licenses["SUITELOOP:DRARALIA:" + ((ViewModels.MainpageViewModel)BindingContext).Company] == 1)
                            {
                                this.Children.Add(new DRARALIAWebView(((ViewModels.MainpageViewModel)BindingContext).Company)
                                {
                                    
                                });
                            }
                            else
                            {
                                // With a value of 0 the mixed page has seven tabs: KPIs,
                                // DocumentManagement, Add, Accounting, Billing, Labor and
                                // WorkerPayload.
                                if (Licenses["SUITELOOP:DRARALIA:" + ((ViewModels.MainpageViewModel)BindingContext).Company] == 0)
                                {
                                    this.Children.Add(new Billing()
                                    {
                                        
                                    });
                                }
                            }
                            this.Children.Add(new Labor()
                            {
                                
                            });
                            // WorkerPayload is added after Labor, so it is always the last tab for
                            // this role.
                            this.Children.Add(new WorkerPayload(((ViewModels.MainpageViewModel)BindingContext).Company)
                            {
                                
                            });
                        }
                        break;
                }
            }
        }

        public Mainpage()
        {
            InitializeComponent();
            
            // The license dictionary is taken from App.User here, before any query property setter
            // can run, because the Rol setter reads it through Licenses.
            this._licenses = App.User.Licenses;
        }
    }
}
