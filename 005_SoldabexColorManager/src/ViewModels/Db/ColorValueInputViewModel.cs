/*
 * Backs a dialog for one group of color values of a single type. It offers one channel per
 * measurement condition, each of which can be ticked and edited. Ticked channels get an editor
 * view model matching the chosen ColorValueType, and changing the type rebuilds those editors.
 * GetColorValues collects the ticked channels into a ColorValueGroupModel, and SetColorValues
 * loads such a group back for editing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Caliburn.Micro;
using Soldabex.ColorDb;
using Soldabex.ColorManager.DbConnection;
using Soldabex.ColorManager.Models;
using Soldabex.InstrumentCore.Densitometer;
using Screen = Caliburn.Micro.Screen;

namespace Soldabex.ColorManager.ViewModels.Db
{
    internal sealed class ColorValueInputViewModel : Screen
    {
        private ColorValueType _colorValueType;

        public ColorValueInputViewModel(ColorValueGroupModel colorValues = null)
        {
            DisplayName = LanguageTrans.S._("s_InputColorData");
            Channels = new List<ColorChannelEditorItem>();
            // A channel's list position is later cast back to MeasurementCondition. This assumes
            // the enum values run 0, 1, 2 and so on in order, so that position and value agree.
            foreach (MeasurementCondition measurementCondition in Enum.GetValues(typeof(MeasurementCondition)))
            {
                Channels.Add(new ColorChannelEditorItem
                {
                    IsChecked = false,
                    ChannelName = LanguageTrans.S._(measurementCondition.ToString()),
                    CreateEditorModel = CreateEditorModel
                });
            }

            if (colorValues != null)
            {
                SetColorValues(colorValues);
            }
        }

        public ColorValueType ColorValueType
        {
            get { return _colorValueType; }
            set
            {
                if (value == _colorValueType)
                    return;
                _colorValueType = value;
                NotifyOfPropertyChange(nameof(ColorValueType));

                foreach (var channel in Channels)
                {
                    // A type change replaces the editor of every ticked channel, so values entered
                    // under the old type are dropped.
                    channel.EditorModel = channel.IsChecked ? CreateEditorModel() : null;
                }

                // Spectral editors are stacked vertically, and all other types side by side.
                EditorsOrientation = value == ColorValueType.SPECTRA ? Orientation.Vertical : Orientation.Horizontal;
            }
        }

        public List<ColorChannelEditorItem> Channels { get; private set; }

        private Orientation _editorsOrientation;

        public Orientation EditorsOrientation
        {
            get { return _editorsOrientation; }
            private set
            {
                if (value == _editorsOrientation)
                    return;
                _editorsOrientation = value;
                NotifyOfPropertyChange(nameof(EditorsOrientation));
            }
        }

        private IColorValueEditorViewModel CreateEditorModel()
        {
            switch (ColorValueType)
            {
                case ColorValueType.CIELAB:
                    return new LabEditorViewModel();
                case ColorValueType.CIELCH:
                    return new LchEditorViewModel();
                case ColorValueType.CIEXYZ:
                    return new XyzEditorViewModel();
                case ColorValueType.CIEYxy:
                    return new YxyEditorViewModel();
                case ColorValueType.SPECTRA:
                    return new SpectraEditorViewModel();
                case ColorValueType.DENSITY:
                    return new DensityEditorViewModel();
            }

            // Reached only for a type with no editor; the exception stops the type change or the
            // channel's editor creation.
            throw new ArgumentOutOfRangeException();
        }

        public ColorValueGroupModel GetColorValues()
        {
            var colorValueGroup = new ColorValueGroupModel();
            colorValueGroup.ColorValueType = ColorDbHelper.ToDbColorValueType(ColorValueType);
            for (int channel = 0; channel < Channels.Count; channel++)
            {
                if (Channels[channel].IsChecked)
                {
                    // A ticked channel is expected to already have an editor here.
                    var colorValue = Channels[channel].EditorModel.ColorValue;
                    var mc = (MeasurementCondition)(channel);
                    // Each value is linked to the stored measurement specification for its
                    // channel's condition before it is put into the group.
                    colorValue.MeasurementSpecificationId = ColorDbHelper.GetMeasurementSpecId(mc);
                    colorValueGroup[mc] = colorValue;
                }
            }

            return colorValueGroup;
        }

        public void SetColorValues(ColorValueGroupModel model)
        {
            // The type is set first so that any editors created afterwards match the group's type.
            ColorValueType = ColorDbHelper.ToColorValueType(model.ColorValueType);
            foreach (var kv in model.ToDictionary())
            {
                // The group's condition key, cast to int, selects the matching channel.
                Channels[(int) kv.Key].IsChecked = true;
                Channels[(int) kv.Key].EditorModel.ColorValue = kv.Value;
            }
        }
    }
}
