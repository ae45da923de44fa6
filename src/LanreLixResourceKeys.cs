namespace FenraNo
{
    using FenraNo.StepMenu;
    using System.Windows;

    /// <summary>
    /// ResourceKeys of the Evvovik UI-Library
    /// </summary>
    public static class LanreLixResourceKeys
    {
        ///<summary>   The stepmenu next content button style resource key. </summary>
        private static ComponentResourceKey _StepMenuNextContentButtonStyleResourceKey;
        
        ///<summary>   The stepmenu next button style resource key. </summary>
        private static ComponentResourceKey _StepMenuNextButtonStyleResourceKey;
        
        ///<summary>   The stepmenu back button style resource key. </summary>
        private static ComponentResourceKey _StepMenuBackButtonStyleResourceKey;
        
        ///<summary>   The stepmenu back content button style resource key. </summary>
        private static ComponentResourceKey _StepMenuBackContentButtonStyleResourceKey;
        
        ///<summary>   The stepmenu contorlbutton style resource key. </summary>
        private static ComponentResourceKey _StepMenuControlButtonStyleResourceKey;
        
        ///<summary>   The stepmenu progress bar style resource key. </summary>
        private static ComponentResourceKey _StepMenuProgressBarStyleResourceKey;

        ///<summary>   The stepmenu content button style resource key. </summary>
        private static ComponentResourceKey _StepMenuContentButtonStyleResourceKey;
        
        ///<summary>   The stepmenu content text button style resource key. </summary>
        private static ComponentResourceKey _StepMenuContentTextButtonStyleResourceKey;

        ///<summary>   The stepmenu content ok cancel frame style resource key. </summary>
        private static ComponentResourceKey _StepMenuContentOkCancelFrameStyleResourceKey;
        
        ///<summary>   The stepmenu content ok cancel style resource key. </summary>
        private static ComponentResourceKey _StepMenuContentOkCancelStyleResourceKey;
        
        ///<summary>   The content dynamic up and bottom style resource key. </summary>
        private static ComponentResourceKey _ContentDynamicUpBottomStyleResourceKey;
        
        ///<summary>   The stepmenu item template selector resource key. </summary>
        private static ComponentResourceKey _StepMenuItemTemplateSelectorResourceKey;

        ///<summary>   The selection list bubble style resource key. </summary>
        private static ComponentResourceKey _SelectionListBubbleStyleResourceKey;
        
        ///<summary>   The selection list bubble item template selector resource key. </summary>
        private static ComponentResourceKey _SelectionListBubbleItemTemplateSelectorResourceKey;

        ///<summary>   The SiRCancel image resource key. </summary>
        private static ComponentResourceKey _SiRCancelImageResourceKey;
        
        ///<summary>   The SiROk image resource key. </summary>
        private static ComponentResourceKey _SiROkImageResourceKey;
        
        ///<summary>   The SiRCancel icon resource key. </summary>
        private static ComponentResourceKey _SiRCancelIconResourceKey;
        
        ///<summary>   The SiROk icon resource key. </summary>
        private static ComponentResourceKey _SiROkIconResourceKey;
        
        ///<summary>   The SiLevelUp icon resource key. </summary>
        private static ComponentResourceKey _SiLevelUpIconResourceKey;

        //Buttons Styles

        ///<summary>   The standard button style resource key. </summary>
        private static ComponentResourceKey _StandardButtonStyleResourceKey;

        // Progressbar Styles
        
        ///<summary>   The progress bar style resource key. </summary>
        private static ComponentResourceKey _ProgressBarStyleResourceKey;

        //Bagel

        ///<summary>   The tool control background resource key. </summary>
        private static ComponentResourceKey _ToolControlBackgroundResourceKey;
        
        ///<summary>   The bagel style resource key. </summary>
        private static ComponentResourceKey _BagelStyleResourceKey;
        
        ///<summary>   The bagel item style resource key. </summary>
        private static ComponentResourceKey _BagelItemStyleResourceKey;

        ///<summary>   The bagel item style for the side panel resource key. </summary>
        private static ComponentResourceKey _sidePanelBagelItemStyleResourceKey;
        
        ///<summary>   The bagel sub item style resource key. </summary>
        private static ComponentResourceKey _BagelSubItemStyleResourceKey;


        /// <summary>
        /// Gets the resource key for the standard StepMenu style.
        /// </summary>
        public static ComponentResourceKey StepMenuNextContentButtonStyleResourceKey
        {
            get
            {
                // Each key is created once on first access and then reused, so every lookup
                // returns the same instance. There is no locking, so the first concurrent accesses
                // may create separate but equal keys.
                if (_StepMenuNextContentButtonStyleResourceKey == null)
                    _StepMenuNextContentButtonStyleResourceKey = new ComponentResourceKey(typeof(LanreLixStepMenu), "NextContentButtonStyle");
                return _StepMenuNextContentButtonStyleResourceKey;
            }
        }

        /// <summary>
        /// Gets the resource key for the standard StepMenu style.
        /// </summary>
        public static ComponentResourceKey StepMenuNextButtonStyleResourceKey
        {
            get
            {
                if (_StepMenuNextButtonStyleResourceKey == null)
                    _StepMenuNextButtonStyleResourceKey = new ComponentResourceKey(typeof(LanreLixStepMenu), "NextButtonStyle");
                return _StepMenuNextButtonStyleResourceKey;
            }
        }

        /// <summary>
        /// Gets the resource key for the standard StepMenu style.
        /// </summary>
        public static ComponentResourceKey StepMenuBackButtonStyleResourceKey
        {
            get
            {
                if (_StepMenuBackButtonStyleResourceKey == null)
                    _StepMenuBackButtonStyleResourceKey = new ComponentResourceKey(typeof(LanreLixStepMenu), "BackButtonStyle");
                return _StepMenuBackButtonStyleResourceKey;
            }
        }
        
        /// <summary>
        /// Gets the resource key for the standard StepMenu style.
        /// </summary>
        public static ComponentResourceKey StepMenuBackContentButtonStyleResourceKey
        {
            get
            {
                if (_StepMenuBackContentButtonStyleResourceKey == null)
                    _StepMenuBackContentButtonStyleResourceKey = new ComponentResourceKey(typeof(LanreLixStepMenu), "BackContentButtonStyle");
                return _StepMenuBackContentButtonStyleResourceKey;
            }
        }
        
        /// <summary>
        /// Gets the resource key for the standard StepMenu style.
        /// </summary>
        public static ComponentResourceKey StepMenuControlButtonStyleResourceKey
        {
            get
            {
                if (_StepMenuControlButtonStyleResourceKey == null)
                    _StepMenuControlButtonStyleResourceKey = new ComponentResourceKey(typeof(LanreLixStepMenu), "ControlButtonStyle");
                return _StepMenuControlButtonStyleResourceKey;
            }
        }
        
        /// <summary>
        /// Gets the resource key for the standard StepMenu style.
        /// </summary>
        public static ComponentResourceKey StepMenuProgressBarStyleResourceKey
        {
            get
            {
                if (_StepMenuProgressBarStyleResourceKey == null)
                    _StepMenuProgressBarStyleResourceKey = new ComponentResourceKey(typeof(LanreLixStepMenu), "StepMenuProgressBarStyle");
                return _StepMenuProgressBarStyleResourceKey;
            }
        }
        
        /// <summary>
        /// Gets the resource key for the standard StepMenu style.
        /// </summary>
        public static ComponentResourceKey StepMenuContentButtonStyleResourceKey
        {
            get
            {
                if (_StepMenuContentButtonStyleResourceKey == null)
                    _StepMenuContentButtonStyleResourceKey = new ComponentResourceKey(typeof(LanreLixStepMenu), "ContentButtonStyle");
                return _StepMenuContentButtonStyleResourceKey;
            }
        }

        /// <summary>
        /// Gets the resource key for the standard StepMenu style.
        /// </summary>
        public static ComponentResourceKey StepMenuContentTextButtonStyleResourceKey
        {
            get
            {
                if (_StepMenuContentTextButtonStyleResourceKey == null)
                    _StepMenuContentTextButtonStyleResourceKey = new ComponentResourceKey(typeof(LanreLixStepMenu), "ContentTextButtonStyle");
                return _StepMenuContentTextButtonStyleResourceKey;
            }
        }

        /// <summary>
        /// Gets the resource key for the standard StepMenu style.
        /// </summary>
        internal static ComponentResourceKey StepMenuContentOkCancelFrameStyleResourceKey
        {
            get
            {
                if (_StepMenuContentOkCancelFrameStyleResourceKey == null)
                    _StepMenuContentOkCancelFrameStyleResourceKey = new ComponentResourceKey(typeof(LanreLixStepMenu), "ContentOkCancelFrameStyle");
                return _StepMenuContentOkCancelFrameStyleResourceKey;
            }
        }

        /// <summary>
        /// Gets the resource key for the standard StepMenu style.
        /// </summary>
        internal static ComponentResourceKey StepMenuContentOkCancelStyleResourceKey
        {
            get
            {
                if (_StepMenuContentOkCancelStyleResourceKey == null)
                    _StepMenuContentOkCancelStyleResourceKey = new ComponentResourceKey(typeof(LanreLixStepMenu), "ContentOkCancelStyle");
                return _StepMenuContentOkCancelStyleResourceKey;
            }
        }

        /// <summary>
        /// Gets the resource key for the ContentDynamic UpBottom Style.
        /// </summary>
        internal static ComponentResourceKey ContentDynamicUpBottomStyleResourceKey
        {
            get
            {
                if (_ContentDynamicUpBottomStyleResourceKey == null)
                    _ContentDynamicUpBottomStyleResourceKey = new ComponentResourceKey(typeof(LanreLixStepMenu), "ContentDynamicUpBottomStyle");
                return _ContentDynamicUpBottomStyleResourceKey;
            }
        }

        /// <summary>
        /// Gets the resource key for the standard StepMenu style.
        /// </summary>
        internal static ComponentResourceKey StepMenuItemTemplateSelectorResourceKey
        {
            get
            {
                if (_StepMenuItemTemplateSelectorResourceKey == null)
                    _StepMenuItemTemplateSelectorResourceKey = new ComponentResourceKey(typeof(LanreLixStepMenu), "ItemTemplateSelector");
                return _StepMenuItemTemplateSelectorResourceKey;
            }
        }

        /// <summary>
        /// Gets the resource key for the SelectionListBubble style.
        /// </summary>
        public static ComponentResourceKey SelectionListBubbleStyleResourceKey
        {
            get
            {
                if (_SelectionListBubbleStyleResourceKey == null)
                    _SelectionListBubbleStyleResourceKey = new ComponentResourceKey(typeof(LanreLixResourceKeys), "SelectionListBubbleStyle");
                return _SelectionListBubbleStyleResourceKey;
            }
        }

        /// <summary>
        /// Gets the resource key for the SelectionListBubble item template selector.
        /// </summary>
        public static ComponentResourceKey SelectionListBubbleItemTemplateSelectorResourceKey
        {
            get
            {
                if (_SelectionListBubbleItemTemplateSelectorResourceKey == null)
                    _SelectionListBubbleItemTemplateSelectorResourceKey = new ComponentResourceKey(typeof(LanreLixResourceKeys), "SelectionListBubbleItemTemplateSelector");
                return _SelectionListBubbleItemTemplateSelectorResourceKey;
            }
        }

        /// <summary>
        /// Gibt die LanreLix-RundenAbbrechen-Image-ResourceKey
        /// </summary>
        public static ComponentResourceKey SiRCancelImageResourceKey
        {
            get
            {
                if (_SiRCancelImageResourceKey == null)
                    _SiRCancelImageResourceKey = new ComponentResourceKey(typeof(LanreLixResourceKeys), "SiRCancelImage");
                return _SiRCancelImageResourceKey;

            }
        }

        /// <summary>
        /// Gibt die LanreLix-RundenOk-Image-ResourceKey
        /// </summary>
        public static ComponentResourceKey SiROkImageResourceKey
        {
            get
            {
                if (_SiROkImageResourceKey == null)
                    _SiROkImageResourceKey = new ComponentResourceKey(typeof(LanreLixResourceKeys), "SiROkImage");
                return _SiROkImageResourceKey;

            }
        }

        /// <summary>
        /// Gibt die LanreLix-RundenAbbrechen-Icno-ResourceKey
        /// </summary>
        public static ComponentResourceKey SiRCancelIconResourceKey
        {
            get
            {
                if (_SiRCancelIconResourceKey == null)
                    _SiRCancelIconResourceKey = new ComponentResourceKey(typeof(LanreLixResourceKeys), "SiRCancelIcon");
                return _SiRCancelIconResourceKey;

            }
        }

        /// <summary>
        /// Gibt die LanreLix-RundenOk-Icno-ResourceKey
        /// </summary>
        public static ComponentResourceKey SiROkIconResourceKey
        {
            get
            {
                if (_SiROkIconResourceKey == null)
                    _SiROkIconResourceKey = new ComponentResourceKey(typeof(LanreLixResourceKeys), "SiROkIcon");
                return _SiROkIconResourceKey;

            }
        }

        /// <summary>
        /// Gibt die LanreLix-LevelUp-Icno-ResourceKey
        /// </summary>
        public static ComponentResourceKey SiLevelUpIconResourceKey
        {
            get
            {
                if (_SiLevelUpIconResourceKey == null)
                    _SiLevelUpIconResourceKey = new ComponentResourceKey(typeof(LanreLixResourceKeys), "SiLevelUpIcon");
                return _SiLevelUpIconResourceKey;

            }
        }

        #region Button Styles
        // Standard Buttons

        /// <summary>
        /// Gibt die Standard-Button-Style-ResourceKey
        /// </summary>
        public static ComponentResourceKey StandardButtonStyleResourceKey
        {
            get
            {
                if (_StandardButtonStyleResourceKey == null)
                    _StandardButtonStyleResourceKey = new ComponentResourceKey(typeof(LanreLixResourceKeys), "StandardButtonStyle");
                return _StandardButtonStyleResourceKey;
            }
        }
        #endregion
        #region ProgressBar Styles

        /// <summary>
        /// Gibt die ProgressBar-Style-ResourceKey
        /// </summary>
        public static ComponentResourceKey ProgressBarStyleResourceKey
        {
            get
            {
                if (_ProgressBarStyleResourceKey == null)
                    _ProgressBarStyleResourceKey = new ComponentResourceKey(typeof(LanreLixResourceKeys), "ProgressBarStyle");
                return _ProgressBarStyleResourceKey;
            }
        }
        #endregion
        #region Bagel Styles

        /// <summary>
        /// Gibt die ToolContro-Background-Color-ResourceKey
        /// </summary>
        public static ComponentResourceKey ToolControlBackgroundResourceKey
        {
            get
            {
                if (_ToolControlBackgroundResourceKey == null)
                    _ToolControlBackgroundResourceKey = new ComponentResourceKey(typeof(LanreLixResourceKeys), "ToolControlBackground");
                return _ToolControlBackgroundResourceKey;
            }
        }

        /// <summary>
        /// Gibt die Bagel-Style-ResourceKey
        /// </summary>
        public static ComponentResourceKey BagelStyleResourceKey
        {
            get
            {
                if (_BagelStyleResourceKey == null)
                    _BagelStyleResourceKey = new ComponentResourceKey(typeof(LanreLixMenu), "BagelStyle");
                return _BagelStyleResourceKey;
            }
        }

        /// <summary>
        /// Gibt die BagelItem-Style-ResourceKey
        /// </summary>
        public static ComponentResourceKey BagelItemStyleResourceKey
        {
            get
            {
                if (_BagelItemStyleResourceKey == null)
                    _BagelItemStyleResourceKey = new ComponentResourceKey(typeof(LanreLixMenu), "BagelItemStyle");
                return _BagelItemStyleResourceKey;
            }
        }

        /// <summary>
        /// Gibt die SidePanelBagelItem-Style-ResourceKey
        /// </summary>
        public static ComponentResourceKey SidePanelBagelItemStyleResourceKey
        {
            get
            {
                if (_sidePanelBagelItemStyleResourceKey == null)
                    _sidePanelBagelItemStyleResourceKey = new ComponentResourceKey(typeof(LanreLixMenu), "SidePanelBagelItemStyle");
                return _sidePanelBagelItemStyleResourceKey;
            }
        }

        /// <summary>
        /// Gibt die BagelSubItem-Style-ResourceKey
        /// </summary>
        public static ComponentResourceKey BagelSubItemStyleResourceKey
        {
            get
            {
                if (_BagelSubItemStyleResourceKey == null)
                    _BagelSubItemStyleResourceKey = new ComponentResourceKey(typeof(LanreLixMenu), "BagelSubItemStyle");
                return _BagelSubItemStyleResourceKey;
            }
        }
        #endregion

    }
}
