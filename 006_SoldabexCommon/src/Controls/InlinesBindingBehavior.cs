/*
 * Copies a bound sequence of Inline elements into the attached TextBlock's Inlines. Assigning a
 * new value clears the TextBlock and adds the new items. A value set before attachment is picked
 * up in OnAttached, because the change callback does nothing until a TextBlock is stored. Only
 * replacement of the whole property value is tracked, not changes inside the sequence.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interactivity;

namespace Soldabex.Common.Controls
{
    public class InlinesBindingBehavior : Behavior<TextBlock>
    {
        private InlineCollection _textBlockInlines;
        public static readonly DependencyProperty InlinesProperty =
            DependencyProperty.Register("Inlines",
                                        typeof(IEnumerable<Inline>),
                                        typeof(InlinesBindingBehavior),
                                        new PropertyMetadata(OnInlinesPropertyChanged));

        public IEnumerable<Inline> Inlines
        {
            get => (IEnumerable<Inline>)GetValue(InlinesProperty);
            set => SetValue(InlinesProperty, value);
        }
        private static void OnInlinesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == InlinesProperty)
            {
                InlinesBindingBehavior behavior = (InlinesBindingBehavior)d;
                // Before attachment there is nothing to update, and OnAttached adds the current
                // value later.
                if (behavior._textBlockInlines is null)
                {
                    return;
                }

                // Clearing happens even when the new value is null, so setting null empties the
                // TextBlock.
                behavior._textBlockInlines.Clear();
                if (e.NewValue is System.Collections.Generic.IEnumerable<Inline> inlines)
                {
                    behavior._textBlockInlines.AddRange(inlines);
                }
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            _textBlockInlines = AssociatedObject.Inlines;

            if (Inlines != null)
            {
                _textBlockInlines.AddRange(Inlines);
            }
        }
    }
}
