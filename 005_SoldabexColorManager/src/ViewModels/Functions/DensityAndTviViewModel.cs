/*
 * Tracks dot gain (tone value increase) for the four process inks C, M, Y and K. Readings arrive
 * in Handle(MeasurementResultMessage), and a small state machine in MeasurementType decides
 * whether a reading checks for paper, sets a solid, or is a tint. A tint's apparent dot area is
 * computed by Murray–Davies from the solid of its own ink and recorded against a film percentage.
 * That percentage is either picked by the user through CurrentTintPerIndex or matched
 * automatically. Activation and a paper-white change both restart the sequence, and a new paper
 * also clears every item.
 */
using Caliburn.Micro;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Settings;
using Soldabex.ColorManager.ViewModels.Flyouts;
using Soldabex.LanguageTrans;
using Soldabex.Color;
using Soldabex.DataCore;
using MahApps.Metro.IconPacks;
using static ToastNotificationMsg.ToastInfo;
using static Soldabex.LanguageTrans.S;
using Soldabex.Density;
using Formula = Soldabex.Density.Formula;

namespace Soldabex.ColorManager.ViewModels.Functions
{
    [BriefView(typeof(DensityAndTviViewModel), Icon = "PackIconMaterial,Codepen")]
    internal sealed class DensityAndTviViewModel : FunctionViewModel<EmptyFunctionSetting>, 
        IHandle<MeasurementResultMessage>, IHandle<PaperWhiteBaseChangedMessage>
    {
        /// <summary>
        /// This table serves as both the selectable film values and the slots of each TVI item.
        /// </summary>
        private static readonly int[] _defaultTintPercentages = new int[] { 75, 50, 25 };

        bool _isShowPrompt;
        string _promptText;
        private ToneValueIncreaseModel _currentTviItem;
        /// <summary>
        /// The state starts at "Paper" on activation and moves to "Ds" once a paper white exists.
        /// After one solid it moves to "Dt" and stays there; only a paper-white change sends it
        /// back to "Ds".
        /// </summary>
        private string MeasurementType { get; set; } = "Paper";//Paper：测量纸白，Ds：测量实地，Dt：测量网点

        #region Properties
        public bool IsShowPrompt
        {
            get { return _isShowPrompt; }
            set
            {
                if (value == _isShowPrompt)
                    return;

                _isShowPrompt = value;

                NotifyOfPropertyChange(() => IsShowPrompt);
            }
        }

        public string PromptText
        {
            get { return _promptText; }
            set
            {
                if (value == _promptText)
                    return;

                _promptText = value;

                NotifyOfPropertyChange(() => PromptText);
            }
        }

        public ISample PaperDensity { get; set; }

        public int[] FilmToneValues { get; set; } = _defaultTintPercentages;

        /// <summary>
        /// Switching to another ink cancels any manually chosen tint step, since that step belonged
        /// to the previous item.
        /// </summary>
        public ToneValueIncreaseModel CurrentTviItem
        {
            get => _currentTviItem;
            set
            {
                if (value != _currentTviItem)
                {
                    _currentTviItem = value;
                    NotifyOfPropertyChange(nameof(CurrentTviItem));
                    if (CurrentTintPerIndex != -1)
                    {
                        CurrentTintPerIndex = -1;
                    }
                }
            }
        }

        private int _currentTintPerIndex = -1;
        /// <summary>
        /// The value indexes FilmToneValues, so with the default table it must be 0 to 2; for
        /// example, 1 selects 50. It is set to -1 for no manual step. A non-negative value needs
        /// CurrentTviItem to be set.
        /// </summary>
        public int CurrentTintPerIndex
        {
            get => _currentTintPerIndex;
            set
            {
                if (value == _currentTintPerIndex) return;
                _currentTintPerIndex = value;
                NotifyOfPropertyChange(() => CurrentTintPerIndex);
                if (_currentTintPerIndex >= 0)
                {
                    CurrentTviItem.SetCurrentPercentage(FilmToneValues[value]);
                }
            }
        }

        /// <summary>
        /// The order must stay C, M, Y, K, because Handle indexes this array by the DensityColor
        /// value minus one.
        /// </summary>
        public ToneValueIncreaseModel[] TviItems { get; } = new ToneValueIncreaseModel[]
        {
            new ToneValueIncreaseModel(DensityColor.C, _defaultTintPercentages),
            new ToneValueIncreaseModel(DensityColor.M, _defaultTintPercentages),
            new ToneValueIncreaseModel(DensityColor.Y, _defaultTintPercentages),
            new ToneValueIncreaseModel(DensityColor.K, _defaultTintPercentages),
        };
        #endregion

        public override string DisplayName
        {
            get { return _("DensityAndTviViewModel"); }
        }

        void ShowPrompt(string promptText)
        {
            PromptText = promptText;
            IsShowPrompt = true;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            Shortcuts = new[]
            {
                new ButtonModel(new PackIconMaterial { Kind = PackIconMaterialKind.File, Width = 32, Height = 32, ToolTip = _("MeasurePaperWhite") },
                new RelayCommand((o) =>
                {
                    MeasurePaperWhite();
                }), null)
            };
        }

        /// <summary>
        /// The flyout receives the current paper so that it can show it before a new one is
        /// measured.
        /// </summary>
        void MeasurePaperWhite()
        {
            var flyout = Shell.GetFlyoutViewModel<MeasurePaperWhiteViewModel>();
            flyout.Paper = PaperDensity;
            flyout.IsOpen = true;
        }

        /// <summary>
        /// Each activation restarts at the paper check and reloads the paper from the shared
        /// context.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            MeasurementType = "Paper";
            PaperDensity = WorkContext.PaperWhite;
        }

        public void Handle(MeasurementResultMessage message)
        {
            // Any reading dismisses the prompt. In the "Paper" state there is no separate paper
            // reading: once a paper exists, the same reading falls through and is used as a solid.
            IsShowPrompt = false;
            if (MeasurementType == "Paper")//测量：纸白
            {
                if (WorkContext.PaperWhite == null)
                {
                    ShowToastInfo(_("PaperNullTipsTordaro"));
                    return;
                }

                PaperDensity = WorkContext.PaperWhite;

                MeasurementType = "Ds";
            }

            var item = new DensityModel(ColorSetting, message.Result, PaperDensity);
            // Only C, M, Y and K have an item; a reading without density (Auto) or a spot reading
            // is ignored.
            if (item.AutoColor < DensityColor.C || item.AutoColor > DensityColor.K)
                return;
            // After a solid, the state moves to "Dt" and any manual step is cleared. Every later
            // reading is then a tint or a replacement solid.
            if (MeasurementType == "Ds")//测量：纯色密度
            {
                // AutoColor is used as a 1-based index into TviItems ordered C, M, Y, K.
                CurrentTviItem = TviItems[(int)item.AutoColor - 1];
                CurrentTviItem.SolidDensity = item;

                MeasurementType = "Dt";
                CurrentTintPerIndex = -1;
                return;
            }

            ToneValueIncreaseModel current;
            // A tint step chosen by hand takes priority once the item has a solid. The tint is read
            // in the item's own channel, and its nominal value is the selected film percentage
            // rather than a matched one.
            if (CurrentTviItem != null && CurrentTviItem.SolidDensity != null && CurrentTintPerIndex >= 0)
            {
                // The solid density is in the item's channel, and the tint is read in that same
                // channel, even when its detected ink differs.
                var toneMurray = Formula.CalculateToneValueByMurrayDavies(CurrentTviItem.SolidDensity.Density, item.GetDensity(CurrentTviItem.DensityColor));
                var toneIncrease = Formula.CalculateToneValueIncrease(FilmToneValues[CurrentTintPerIndex], toneMurray);
                CurrentTviItem.SetTviViewModel(FilmToneValues[CurrentTintPerIndex], new TviViewModel(FilmToneValues[CurrentTintPerIndex],
                    toneIncrease, item.PseudoColor));

                // The manual step is used for one reading only; the next reading falls back to
                // automatic matching unless a step is picked again.
                CurrentTintPerIndex = -1;
                return;
            }

            // The automatic path uses the reading's detected ink. A first reading for an ink with
            // no solid yet becomes that ink's solid.
            current = TviItems[(int)item.AutoColor - 1];

            // 1. 测量的第一个色块是100%的，作为实地色块，后续的色彩是网点色块
            if (current.SolidDensity == null)
            {
                current.SolidDensity = item;
            }
            else
            {
                var toneMurray = Formula.CalculateToneValueByMurrayDavies(current.SolidDensity.Density, item.Density);
                // The apparent dot area is matched to the film value it grew from: the largest one
                // not above it (the smallest when it is below them all). A match of 100 (a reading
                // of 100 or more) means the patch is a solid again, so the reference solid is
                // replaced instead of a TVI being recorded.
                var matchedFilm = Formula.MatchFilmToneValues(FilmToneValues, toneMurray);
                if (matchedFilm == 100) //用户再次测量纯色，实地色块需要更新
                {
                    current.SolidDensity = item;
                }
                else //非实地色块
                {
                    // The gain is recorded under the matched film value, replacing whatever that
                    // slot held for this ink.
                    var toneIncrease = Formula.CalculateToneValueIncrease(matchedFilm, toneMurray);
                    current.SetTviViewModel(matchedFilm, new TviViewModel(matchedFilm, toneIncrease, item.PseudoColor));
                }
            }

            // The item just measured becomes the selected one, which also resets the manual step
            // through the CurrentTviItem setter.
            CurrentTviItem = current;
            CurrentTintPerIndex = -1;
        }

        public void Handle(PaperWhiteBaseChangedMessage message)
        {
            // A null paper is ignored. A new paper invalidates every solid and tint, because they
            // were read against the old one, so all items are cleared and the user is asked for a
            // solid.
            if (message.PaperWhite != null)
            {
                PaperDensity = message.PaperWhite;
                foreach (var item in TviItems)
                {
                    item.Clear();
                }
                MeasurementType = "Ds";
                ShowPrompt(_("PleaseMeasureSolidDensity"));
            }
        }
    }
}
