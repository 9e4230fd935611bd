/*
 * Razor extension methods on Nancy's HtmlHelpers that build raw HTML fragments, attribute tokens
 * and CSS class names for dashboard views, plus plain string helpers for display text. Most
 * results are NonEncodedHtmlString and are inserted as written; the current user name and joined
 * arrays are HTML-encoded instead. The enum DropdownList builds items through GetDisplayValue and
 * hands them to the list-based DropdownList, and the two cabinet tab helpers share one rule for
 * which tab is active.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Nancy.ViewEngines.Razor;
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Dashboard.Properties;

namespace ZentaNor.LDService.Dashboard.Helpers
{
  public static class HtmlHelpers
  {
    /// <summary>
    /// Placeholder EmptyStringToNoDataString returns in place of null or empty text.
    /// </summary>
    private const string NoDataString = "-";

    /// <summary>
    /// Statuses CabinetStatusCssClass renders as "text-success"; every other status gets
    /// "text-warning".
    /// </summary>
    private static readonly SynchronizationStatus[] cabinetStatusForSuccessCssClass = { SynchronizationStatus.NotStarted,
                                                                                       SynchronizationStatus.Running };     

    /// <summary>
    /// Emits a required text input whose pattern accepts digits with optional surrounding
    /// whitespace; the bounds also appear in the tooltip, and checkValidNumberInput runs on each
    /// input event.
    /// </summary>
    public static IHtmlString NumericInput<T>(this HtmlHelpers<T> htmlHelper, string elementId, string elementName,
      string cssClass, int minValue, int maxValue, int value)
    {
      return
        new NonEncodedHtmlString(
          $@"<input type=""text"" id=""{elementId}"" oninput=""checkValidNumberInput(this)"" name=""{elementName}""
                                 class=""{cssClass}"" min=""{minValue}"" max=""{maxValue}"" pattern=""\s*\d+\s*"" value=""{value}""
                                 title=""The entered value must be an integer less than or equal to {maxValue} and greater than or equal to {minValue}"" required>");
    }

    /// <summary>
    /// Marks as selected each option whose Value equals value, ignoring case under invariant
    /// culture; with multiple set, the select gets a multiple attribute.
    /// </summary>
    public static IHtmlString DropdownList<T>(this HtmlHelpers<T> htmlHelper, string elementId, string elementName,
      string cssClass, IEnumerable<DropDownListItem> dropdownListItems, string value, bool multiple = false)
    {
      StringBuilder itemsBuilder = new StringBuilder();
      foreach (DropDownListItem item in dropdownListItems)
      {
        string isSelected = item.Value.Equals(value, StringComparison.InvariantCultureIgnoreCase) ? "selected" : string.Empty;
        itemsBuilder.Append("<option value=\"" + item.Value + "\" " + isSelected + ">" + item.DisplayName + "</option>");
      }

      string multipleValue = multiple ? "multiple = \"true\"" : string.Empty;
      return
        new NonEncodedHtmlString(
          $@"<select id=""{elementId}"" name=""{elementName}"" class=""{cssClass}"" {multipleValue}>{itemsBuilder}</select>");
    }

    /// <summary>
    /// Lists every member of TEnum with its integer value as the option value and its description
    /// as text, so the option "2" is selected when value is the member whose value is 2.
    /// </summary>
    public static IHtmlString DropdownList<T, TEnum>(this HtmlHelpers<T> htmlHelper, string elementId, string elementName,
      string cssClass, TEnum value) where TEnum : struct
    {
      var items = Enum.GetValues(typeof(TEnum))
        .Cast<TEnum>();
      var list = new List<DropDownListItem>();
      foreach (var item in items)
      {
        // Convert.ChangeType to int requires each member's value to fit in an Int32.
        int val = (int)Convert.ChangeType(item, typeof(int));
        list.Add(new DropDownListItem()
        {
          DisplayName = GetDisplayValue(item),
          Value = val.ToString()
        });
      }

      int selectedValue = (int)Convert.ChangeType(value, typeof(int));
      return DropdownList(htmlHelper, elementId, elementName, cssClass, list, selectedValue.ToString());
    }

    public static IHtmlString CabinetStatusCssClass<T>(this HtmlHelpers<T> htmlHelper, SynchronizationStatus cabinetStatus)
    {
      return
        new NonEncodedHtmlString(cabinetStatusForSuccessCssClass.Contains(cabinetStatus) ? "text-success" : "text-warning");
    }

    /// <summary>
    /// Dereferences the context's CurrentUser, so an authenticated user is needed; the resulting
    /// name is HTML-encoded.
    /// </summary>
    public static IHtmlString CurrentUserNameWithoutDomain<T>(this HtmlHelpers<T> htmlHelper)
    {
      return new EncodedHtmlString(
        ActiveDirectoryHelper.GetUserDisplayNameSafe(htmlHelper.RenderContext.Context.CurrentUser.UserName));
    }
    
    /// <summary>
    /// Returns the bare attribute token or nothing, so views can place it straight inside a tag;
    /// SetRequired and SetDisabled follow the same pattern.
    /// </summary>
    public static IHtmlString SetChecked<T>(this HtmlHelpers<T> htmlHelper, bool isChecked)
    {
      if (!isChecked)
      {
        return NonEncodedHtmlString.Empty;
      }

      return new NonEncodedHtmlString("checked");
    }

    /// <summary>
    /// True yields "collapse in", false yields plain "collapse".
    /// </summary>
    public static IHtmlString CollapseCssClass<T>(this HtmlHelpers<T> htmlHelper, bool isCollapse)
    {
      if (!isCollapse)
      {
        return new NonEncodedHtmlString("collapse");
      }

      return new NonEncodedHtmlString("collapse in");
    }

    public static IHtmlString SetCssClass<T>(this HtmlHelpers<T> htmlHelper, string cssClass, bool apply)
    {
      if (!apply)
      {
        return NonEncodedHtmlString.Empty;
      }

      return new NonEncodedHtmlString(cssClass);
    }

    public static IHtmlString SetRequired<T>(this HtmlHelpers<T> htmlHelper, bool isRequired)
    {
      if (!isRequired)
      {
        return NonEncodedHtmlString.Empty;
      }

      return  new NonEncodedHtmlString("required");
    }

    public static IHtmlString SetDisabled<T>(this HtmlHelpers<T> htmlHelper, bool isDisabled)
    {
      if (!isDisabled)
      {
        return NonEncodedHtmlString.Empty;
      }

      return  new NonEncodedHtmlString("disabled");
    }

    /// <summary>
    /// Finds the enum field named by value.ToString() and returns its first DescriptionAttribute
    /// text, or the member name when it has none; if the attribute array isn't a
    /// DescriptionAttribute[], the result is empty.
    /// </summary>
    public static string GetDisplayValue<T>(T value)
    {
      var fi = value.GetType().GetField(value.ToString());
      if (!(fi.GetCustomAttributes(typeof(DescriptionAttribute), false) is DescriptionAttribute[] attributes))
      {
        return string.Empty;
      }

      return attributes.Length > 0 ? attributes[0].Description : value.ToString();
    }

    public static string CabinetSettingsTabActiveCssClass(CabinetsSettingsPageModel cabinetsSettingsPage,
      CabinetModel currentCabinetModel, int cabinetIndex)
    {
      return !IsCabinetSettingsTabActive(cabinetsSettingsPage, currentCabinetModel, cabinetIndex) ? string.Empty : "active";
    }

    /// <summary>
    /// Same rule as the header class above, but the content pane gets "active in".
    /// </summary>
    public static string CabinetSettingsTabContentActiveCssClass(CabinetsSettingsPageModel cabinetsSettingsPage,
      CabinetModel currentCabinetModel, int cabinetIndex)
    {
      return !IsCabinetSettingsTabActive(cabinetsSettingsPage, currentCabinetModel, cabinetIndex)
        ? string.Empty
        : "active in";
    }

    /// <summary>
    /// Only null or empty becomes the placeholder; whitespace-only text is kept.
    /// </summary>
    public static string EmptyStringToNoDataString(string stringToDisplay)
    {
      return string.IsNullOrEmpty(stringToDisplay) ? NoDataString : stringToDisplay;
    }

    /// <summary>
    /// Null or empty arrays yield no output; otherwise items are joined, e.g. "a" and "b" with ", "
    /// give "a, b", then encoded.
    /// </summary>
    public static IHtmlString ArrayToString<T>(this HtmlHelpers<T> htmlHelper, string separator, string[] inputArray)
    {
      if (inputArray == null || inputArray.Length == 0)
      {
        return NonEncodedHtmlString.Empty;
      }

      return new EncodedHtmlString(string.Join(separator, inputArray));
    }

    /// <summary>
    /// A non-blank ActiveCabinetId activates the tab whose cabinet Id matches it ignoring case;
    /// otherwise only index 0 is active, so the first tab opens by default.
    /// </summary>
    private static bool IsCabinetSettingsTabActive(CabinetsSettingsPageModel cabinetsSettingsPage,
      CabinetModel currentCabinetModel, int cabinetIndex)
    {
      if (!string.IsNullOrWhiteSpace(cabinetsSettingsPage.ActiveCabinetId))
      {
        return string.Equals(currentCabinetModel.Id, cabinetsSettingsPage.ActiveCabinetId, StringComparison.OrdinalIgnoreCase);
      }

      return cabinetIndex == 0;
    }
  }
}
