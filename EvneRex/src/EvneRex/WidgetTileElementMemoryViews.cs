/*
 * Wraps the name-to-view maps of a custom tile's memory elements in typed accessors. Each text,
 * slider and string class looks up fixed keys once in its constructor and casts with as, so a
 * missing key or a view of another type leaves that property null. The group class keeps the map
 * itself and finds buttons later by the value's text, so it sees entries added to that map after
 * it is built.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;

namespace EvneRex
{
    /// <summary>
    /// The views of a custom tile's memory text element, taken from the map CustomTileView.AddMemoryText builds.
    /// </summary>
    public class WidgetTileElementMemoryTextView
    {
        public TextView ValueLabel { get; private set; }

        public WidgetTileElementMemoryTextView(Dictionary<string, View> views)
        {
            ValueLabel = views.GetValueOrDefault("ValueLabel") as TextView;
        }
    }

    /// <summary>
    /// The buttons of a memory group, keyed by the value each one sets.
    /// </summary>
    public class WidgetTileElementMemoryGroupView
    {
        /// <summary>
        /// Holds the caller's dictionary by reference, not a copy; keys are values in text form.
        /// </summary>
        private readonly Dictionary<string, View> _buttons;

        public WidgetTileElementMemoryGroupView(Dictionary<string, View> views)
        {
            _buttons = views;
        }

        /// <summary>
        /// Entries that are not a ButtonView are skipped, so other views in the map are left as
        /// they are.
        /// </summary>
        public void unselectAll()
        {
            foreach (var button in _buttons.Values)
            {
                (button as ButtonView)?.Select(false);
            }
        }

        /// <summary>
        /// The key is value.ToString(), so 3 finds the entry "3"; a missing key or a view that is
        /// not a ButtonView does nothing. At most one button is selected, and the others are not
        /// cleared, so call unselectAll first for a single selection.
        /// </summary>
        public void selectAllByValue(int value)
        {
            (_buttons.GetValueOrDefault(value.ToString()) as ButtonView)?.Select(true);
        }
    }

    public class WidgetTileElementMemorySliderView
    {
        public SeekBar Slider { get; private set; }

        public TextView SliderLabel { get; private set; }

        public WidgetTileElementMemorySliderView(Dictionary<string, View> views)
        {
            // A CircularSeekBar stored here also passes the cast, since it derives from SeekBar.
            Slider = views.GetValueOrDefault("Slider") as SeekBar;
            SliderLabel = views.GetValueOrDefault("SliderLabel") as TextView;
        }
    }

    /// <summary>
    /// The value label of a memory string table and its labels for the values 0 to 5; a label is
    /// null when the option names fewer values.
    /// </summary>
    public class WidgetTileElementMemoryStringTableView
    {
        public TextView ValueLabel { get; private set; }
        public TextView LabelString0 { get; private set; }
        public TextView LabelString1 { get; private set; }
        public TextView LabelString2 { get; private set; }
        public TextView LabelString3 { get; private set; }
        public TextView LabelString4 { get; private set; }
        public TextView LabelString5 { get; private set; }

        public WidgetTileElementMemoryStringTableView(Dictionary<string, View> views)
        {
            ValueLabel = views.GetValueOrDefault("ValueLabel") as TextView;
            LabelString0 = views.GetValueOrDefault("LabelString0") as TextView;
            LabelString1 = views.GetValueOrDefault("LabelString1") as TextView;
            LabelString2 = views.GetValueOrDefault("LabelString2") as TextView;
            LabelString3 = views.GetValueOrDefault("LabelString3") as TextView;
            LabelString4 = views.GetValueOrDefault("LabelString4") as TextView;
            LabelString5 = views.GetValueOrDefault("LabelString5") as TextView;
        }
    }

    public class WidgetTileElementMemoryStringView
    {
        public TextView ValueLabel { get; private set; }

        public WidgetTileElementMemoryStringView(Dictionary<string, View> views)
        {
            ValueLabel = views.GetValueOrDefault("ValueLabel") as TextView;
        }
    }
}
