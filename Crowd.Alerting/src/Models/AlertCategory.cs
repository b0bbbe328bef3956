using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Crowd.Alerting.Helpers;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Crowd.Alerting.Models
{
    /// <summary>
    /// An alert category of the catalogue, with its descriptions per language and its
    /// sub-categories. The list is cached to a file as JSON, the image included.
    /// </summary>
    public class AlertCategory : BaseBindingModel
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public List<CategoryDescription> CategoryDescription { get; set; }
        public List<AlertSubCategory> SubCategories { get; set; }
        public string PinImage64String_ImageCategory { get; set; }

        /// <summary>
        /// Title in the app's language, falling back to the first description and then to Name.
        /// </summary>
        public string ViewCategoryDescription =>
            (CategoryDescription?.FirstOrDefault(x => x.LanguageDescription == Settings.LanguageDesc)
             ?? CategoryDescription?.FirstOrDefault())?.Title ?? Name;
    }

    /// <summary>
    /// A sub-category offered when an alert is created; IsSelected drives the button's look.
    /// </summary>
    public class AlertSubCategory : BaseBindingModel
    {
        private bool isSelected;

        public string ID { get; set; }
        public string IDAlertCategory { get; set; }
        public string Name { get; set; }
        public List<SubCategoryDescription> SubCategoryDescription { get; set; }
        public string PinImage64String_ImageSubCategory { get; set; }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (SetPropertyChanged(ref isSelected, value))
                    SetPropertyChanged(nameof(BtnStyle));
            }
        }

        [JsonIgnore]
        public Style BtnStyle => IsSelected ? AppStyles.Button_MEDIUM_Transparent_White : AppStyles.Button_MEDIUM_Transparent_Gray;

        public string ViewCategoryDescription =>
            (SubCategoryDescription?.FirstOrDefault(x => x.LanguageDescription == Settings.LanguageDesc)
             ?? SubCategoryDescription?.FirstOrDefault())?.Title ?? Name;
    }

    /// <summary>
    /// A category id as listed by the server for one group; two entries with the same ID are the
    /// same category, so a union of the groups lists each category once.
    /// </summary>
    public class AlertCategoryMin : BaseBindingModel
    {
        public Guid ID { get; set; }
        public string Name { get; set; }

        public override bool Equals(object obj)
        {
            return obj is AlertCategoryMin other && other.ID == ID;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }
    }

    /// <summary>
    /// The categories of one module, as returned in AlertCategoryGetAll_OUT.ModuleCategories.
    /// </summary>
    public class AlertModuleCategory : BaseBindingModel
    {
        public string Title { get; set; }
        public List<AlertCategoryMin> Categories { get; set; }
    }

    /// <summary>
    /// A titled group of categories shown as one block of the category grid.
    /// </summary>
    public class AlertCategoryGroup : ObservableCollection<AlertCategory>
    {
        public string Title { get; set; }

        public AlertCategoryGroup(string title, List<AlertCategory> items) : base(items)
        {
            Title = title;
        }
    }

    /// <summary>
    /// The categories the user may report with at the current position, by group.
    /// </summary>
    public class AlertCategoryGetAll_OUT
    {
        public string LblCustomMSGAlert { get; set; }
        public string EventTitle { get; set; }
        public List<AlertCategoryMin> SecureCategoryList { get; set; }
        public List<AlertCategoryMin> PersonalCategoryList { get; set; }
        public List<AlertCategoryMin> EventsCategoryList { get; set; }
        public List<AlertCategoryMin> TerritorialCategoryList { get; set; }
        public List<AlertModuleCategory> ModuleCategories { get; set; }
    }
}
