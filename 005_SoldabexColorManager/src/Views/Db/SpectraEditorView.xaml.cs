/*
 * Handles pasting numbers from the clipboard into the spectral data editor. CanExecutePaste
 * enables the paste command only when every clipboard token parses as a number. ExecutePaste fills
 * the enabled items from the pasted-into row onward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Soldabex.ColorManager.ViewModels.Db;

namespace Soldabex.ColorManager.Views.Db
{
    /// <summary>
    /// SpectraEditorView.xaml 的交互逻辑
    /// </summary>
    public partial class SpectraEditorView : UserControl
    {
        private void ExecutePaste(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(sender is TextBox textBox)) return;
            var selectedItem = (SpectralDataItem)textBox.DataContext;
            var parent = System.Windows.Media.VisualTreeHelper.GetParent(textBox);
            while (parent != null)
            {
                if (parent is ItemsControl itemsControl)
                {
                    // Values go, in collection order, to enabled items at or above the selected
                    // wavelength, and stop when the values run out. For example, with 420
                    // selected, items from 400 to 440 nm and clipboard text "1.2 1.5", 420 becomes
                    // 1.2, 430 becomes 1.5 and 440 is left unchanged.
                    var itemCollection = itemsControl.ItemsSource.OfType<SpectralDataItem>();
                    var clipboardValues = GetClipboardValues();
                    int itemIndex = 0;
                    foreach (var item in itemCollection)
                    {
                        if (item == null)
                            continue;
                        if (!item.IsEnable)
                            continue;
                        if (itemIndex >= clipboardValues.Length)
                            break;
                        if (item.Wavelength >= selectedItem.Wavelength)
                            item.Value = clipboardValues[itemIndex++];
                    }
                }
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
            }
        }

        private double[] GetClipboardValues()
        {
            var text = Clipboard.GetText(TextDataFormat.Text);
            // Spaces, tabs and line breaks all separate values, so both a copied row and a copied
            // column work. Empty text gives an empty array, and a single token that does not parse
            // makes the whole result null.
            var strValues = text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            var values = new List<double>();
            foreach (var str in strValues)
            {
                try
                {
                    values.Add(double.Parse(str));
                }
                catch
                {
                    return null;
                }
            }
            return values.ToArray();
        }

        private void CanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GetClipboardValues() != null;
        }
    }
}
