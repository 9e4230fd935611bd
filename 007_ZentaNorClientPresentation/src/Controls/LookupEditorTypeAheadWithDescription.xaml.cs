/*
 * Code-behind for a lookup editor variant that adds one bindable boolean,
 * ShowDescriptionInSingleLine, which defaults to false. Apart from loading its XAML, the control
 * has no other logic.
 */
using System.Windows;
using System.Windows.Controls;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels;

namespace ZentaNor.Client.Presentation.Controls
{
    public partial class LookupEditorTypeAheadWithDescription
    {
        public static DependencyProperty ShowDescriptionInSingleLineProperty = DependencyProperty.Register("ShowDescriptionInSingleLine", typeof(bool), typeof(LookupEditorTypeAheadWithDescription), new PropertyMetadata(false));
        public LookupEditorTypeAheadWithDescription()
        {
            InitializeComponent();
        }

        public bool ShowDescriptionInSingleLine
        {
            get { return (bool)GetValue(ShowDescriptionInSingleLineProperty); }
            set { SetValue(ShowDescriptionInSingleLineProperty, value); }
        }
    }
}
