/*
 * Shows a multi-valued attribute as its first value with a toggle for the rest, plus a tooltip
 * listing every value. One list backs all derived properties, which are computed on each read, so
 * its setter raises a change notification for each of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Presentation.Properties;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel
{
    /// <summary>
    /// Attribute that can contain multiple values
    /// </summary>
    public class ProfileDetailsProfileMVPAttributesItemViewModel : ProfileDetailsProfileAttributeItemViewModel
    {
        private List<string> attributes;
        private bool isExpanded;

        public List<string> HiddenAttributes
        {
            get
            {
                // With several values the first is skipped, e.g. [a, b, c] gives [b, c]; with one
                // value the list is returned unchanged, so HiddenAttributesCount is 1.
                if (attributes?.Count > 1)
                {
                    return attributes.Skip(1).ToList();
                }

                return attributes;
            }
            set
            {
                // Stores the full list; the first value is only skipped when read.
                this.RaiseAndSetIfChanged(ref attributes, value);
                this.RaisePropertyChanged(nameof(HiddenAttributesCount));
                this.RaisePropertyChanged(nameof(IsToggleButtonVisible));
                this.RaisePropertyChanged(nameof(Tooltip));
                this.RaisePropertyChanged(nameof(FirstAttribute));
                this.RaisePropertyChanged(nameof(IsTooltipEnabled));
            }
        }

        public string FirstAttribute => attributes?.FirstOrDefault();

        public int HiddenAttributesCount => HiddenAttributes?.Count ?? 0;

        public bool IsExpanded
        {

            get { return isExpanded; }
            set { this.RaiseAndSetIfChanged(ref isExpanded, value); }
        }

        public bool IsToggleButtonVisible => attributes?.Count > 1;

        public string Tooltip
        {
            get
            {
                var tooltip = String.Empty;
                if (attributes != null)
                {
                    if (attributes.Count > 1)
                    {
                        // A header only for several values, e.g. [a, b] gives the caption and a
                        // colon, then a and b on separate lines.
                        tooltip += Resources.MultipleValuesCaption + ":" + Environment.NewLine;
                    }
                    foreach (var attribute in attributes)
                    {
                        tooltip += attribute + Environment.NewLine;
                    }
                    // Strips the trailing line breaks left by the loop; an empty list gives an
                    // empty string, which disables the tooltip.
                    tooltip = tooltip.TrimEnd(Environment.NewLine.ToCharArray());
                }

                return tooltip;
            }
        }

        public bool IsTooltipEnabled => !string.IsNullOrEmpty(Tooltip);

        public override string AutomationId => $"ProfileDetailsAttribute_{Id}";
    }
}
