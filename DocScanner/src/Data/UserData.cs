/*
 * Holds models for a user, document categories, documents and activities. User is filled from
 * JSON, with JsonProperty mapping server keys, and adds computed platform, app version and a
 * cached list of activity years. HashPass rewrites Password in place, so it must run once per
 * plain password. Category and Document are also SQLite tables whose display-only members are
 * marked Ignore.
 */
using MvvmHelpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Telerik.XamarinForms.Common;
using Xamarin.Essentials;
using Color = Xamarin.Forms.Color;
using System.Linq;

namespace DocScanner.Data
{
    public class User
    {
        public User()
        {
         
        }

        [JsonProperty("User_id")]
        public int Id { get; set; }
        [JsonProperty("Company_id")]
        public int? CompanyId { get; set; }
        [JsonProperty("tag")]
        public string tag { get; set; }
        [JsonProperty("Multisite_id")]
        public int? MultisiteId { get; set; }
        [JsonProperty("licenses")]
        public Dictionary<string, int> Licenses { get; set; }


        public string Nif { get; set; }
        public string Email { get; set; }
        public bool PrivacyPolicy { get; set; }
        [JsonProperty("Site_url")]
        public string SiteUrl { get; set; }
        public string Password { get; set; }
        public string Mode { get; set; }
        public bool InsecurePass { get; set; }
        public string Token { get; set; }
        [JsonProperty("Created_at")]
        public DateTime CreatedAt { get; set; }
        [JsonProperty("user_name")]
        public string UserName { get; set; }
        public Dictionary<string, string> Companies { get; set; } // key -> nif
        [JsonProperty("rol")]
        public string Rol { get; set; }
        public Dictionary<string, IList<Activity>> Activities { get; set; } // key -> company_id
        private IList<string> _years;
        [JsonProperty("user_rules")]
        public Dictionary<string, int> Rules { get; set; } = new(); // key -> rule id, value -> allowed( 0 -> no, 1- > yes)
        /// <summary>
        /// Built on first read and cached, so later changes to Activities are not reflected. A set
        /// drops repeated years across all companies, then the values sort descending as strings:
        /// 21, 22, 21 give 22, 21. Activities must not be null, or the loop throws.
        /// </summary>
        [JsonIgnore]
        public IList<string> Years
        {
            get
            {
                if (_years != null)
                    return _years;

                _years = new List<string>();
                HashSet<string> hs = new();
                foreach (var item in Activities)
                {
                    foreach (var item2 in item.Value)
                    {
                        hs.Add(item2.year);
                    }
                }
                _years = new List<string>(hs.OrderByDescending(s => s));
                return _years;
            }
        }
        public Dictionary<string,bool> Freelance { get; set; }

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
        /// <summary>
        /// Encodes Password as UTF-8, hashes it with MD5 and writes the 16 bytes as 32 hex
        /// characters, so byte 0xAB becomes "ab". A second call hashes the hash. If anything
        /// throws, such as on a null Password, the error goes to App Center Crashes and Password
        /// stays unchanged.
        /// </summary>
        public void HashPass()
        {
            MD5 md5 = null;
            try
            {
                md5 = MD5.Create();
                byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(Password);
                byte[] hash = md5.ComputeHash(inputBytes);

                // Convert the byte array to hexadecimal string
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString("X2"));
                }
                // X2 yields uppercase digits, so ToLower gives the lowercase form stored.
                Password = sb.ToString().ToLower();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(
                   ex, new Dictionary<string, string> { { "Category", "HashPassError" } });
            }
            finally
            {
                md5?.Dispose();
            }
        }
    }
    public class Category : NotifyPropertyChangedBase
    {
        public Category()
        {
           
        }

        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public bool CanUpload { get; set; }
        public string Translation { get; set; }
        public string IconAdd { get; set; } = "";


        private ObservableRangeCollection<Document> _docs;
        [SQLite.Ignore]
        public ObservableRangeCollection<Document> Docs
        {
            get { return _docs; }
            // Compares by reference, so assigning the same collection instance raises no
            // notification.
            set 
            {
                if (_docs == value) return;
                _docs = value;
                OnPropertyChanged();
            }
        
        }

        [SQLite.Ignore]
        public string Icon { get { return "\uf07b"; } }
        [SQLite.Ignore]
        public Color Color { get {return Color.SandyBrown;} }
    }
    public class Document
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public int Category_id { get; set; }
        public string Category { get; set; }
        public string Mime { get; set; }
        /// <summary>
        /// A case-sensitive search for "pdf" anywhere in Name picks one of two glyphs, and Color
        /// uses the same test. A null Name throws.
        /// </summary>
        [SQLite.Ignore]
        public string Icon { get { return Name.Contains("pdf") ? "\uf1c1" : "\uf1c5"; } }
        [SQLite.Ignore]
        public Color Color { get { return Name.Contains("pdf") ? Color.Red : Color.Blue; } }
    }
    public class Activity
    {
        public string id { get; set; }
        public string name { get; set; }
        public string year { get; set; }
    }
}
