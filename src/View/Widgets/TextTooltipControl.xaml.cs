/*
 * Exposes three bindable dependency properties on a XAML-defined control: display text, tooltip
 * entries as key/value pairs, and a command. The markup binds to them, and the class itself only
 * forwards each wrapper to GetValue and SetValue.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;

namespace Workstation.View.Widgets
{
    /// <summary>
    /// Interaction logic for TextTooltipControl.xaml
    /// </summary>
    public partial class TextTooltipControl : UserControl
    {

        /// <summary>
        /// Holds the tooltip entries as an ordered list of string pairs, so duplicate keys are
        /// allowed and their order is kept. The default is null.
        /// </summary>
        public static readonly DependencyProperty TooltipInfoProperty = DependencyProperty.Register("TooltipInfo", typeof(List<KeyValuePair<string,string>>), typeof(TextTooltipControl));


        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextTooltipControl));


        /// <summary>
        /// Typed as MVVM Light's RelayCommand rather than ICommand, so only a RelayCommand value
        /// can be stored here.
        /// </summary>
        public static readonly DependencyProperty ExecutionCommandProperty = DependencyProperty.Register("ExecutionCommand", typeof(RelayCommand), typeof(TextTooltipControl));

        public TextTooltipControl()
        {
            InitializeComponent();
        }


        public List<KeyValuePair<string,string>> TooltipInfo
        {
            get { return (List<KeyValuePair<string,string>> )GetValue(TooltipInfoProperty); }
            set { SetValue(TooltipInfoProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public RelayCommand ExecutionCommand
        {
            get { return (RelayCommand)GetValue(ExecutionCommandProperty); }
            set { SetValue(ExecutionCommandProperty, value); }
        }
    }
}
