/*
 * Presents a dotted four-block address as four template TextBoxes inside a TextBox whose own Text
 * holds the joined address. On load it looks up the parts, splits Text on dots into the four
 * blocks and attaches handlers. Each block edit re-parses that block and updates its read-only
 * validity flag, whose change callback recomputes IsIPAddressValid. Once all four blocks are
 * valid, the edit writes the joined address back to Text, and that write raises the control's
 * TextChanged, which splits Text into the blocks again. Key, text-input, paste and mouse overrides
 * limit input to digits and move focus and caret between neighbouring blocks through the shared
 * _focusedTextbox field.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace FenraNo.InputControls
{
    /// <summary>
    /// The template must supply four TextBoxes with these names. OnLoaded looks them up with
    /// Template.FindName and attaches no block handlers unless all four are found.
    /// </summary>
    [TemplatePart(Name = "PART_IPBlock1TextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_IPBlock2TextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_IPBlock3TextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_IPBlock4TextBox", Type = typeof(TextBox))]
    public class SiCIPAddressTextBox : TextBox
    {


        /// <summary>
        /// Together with TextBoxWidth, this width is read by getSector, which divides a click's X
        /// position into intervals of TextBoxWidth + PointBoxWidth, which is 45 units with the
        /// defaults.
        /// </summary>
        public static readonly DependencyProperty PointBoxWidthProperty =
            DependencyProperty.Register("PointBoxWidth", typeof(double), typeof(SiCIPAddressTextBox),
            new FrameworkPropertyMetadata(10.0));

        public static readonly DependencyProperty BorderBoxWidthProperty =
            DependencyProperty.Register("BorderBoxWidth", typeof(double), typeof(SiCIPAddressTextBox),
            new FrameworkPropertyMetadata(5.0));

        public static readonly DependencyProperty TextBoxWidthProperty =
            DependencyProperty.Register("TextBoxWidth", typeof(double), typeof(SiCIPAddressTextBox),
            new FrameworkPropertyMetadata(35.0));


        /// <summary>
        /// The per-block validity flags are registered read-only, so only this class can set them.
        /// All four share the IsIPBlockValidChanged callback, which runs only when a flag's value
        /// actually changes.
        /// </summary>
        private static readonly DependencyPropertyKey IsIPBlock1ValidPropertyKey =
           DependencyProperty.RegisterReadOnly("IsIPBlock1Valid", typeof(bool), typeof(SiCIPAddressTextBox),
           new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsIPBlockValidChanged)));

        public static readonly DependencyProperty IsIPBlock1ValidProperty = IsIPBlock1ValidPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey IsIPBlock2ValidPropertyKey =
           DependencyProperty.RegisterReadOnly("IsIPBlock2Valid", typeof(bool), typeof(SiCIPAddressTextBox),
           new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsIPBlockValidChanged)));

        public static readonly DependencyProperty IsIPBlock2ValidProperty = IsIPBlock2ValidPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey IsIPBlock3ValidPropertyKey =
           DependencyProperty.RegisterReadOnly("IsIPBlock3Valid", typeof(bool), typeof(SiCIPAddressTextBox),
           new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsIPBlockValidChanged)));

        public static readonly DependencyProperty IsIPBlock3ValidProperty = IsIPBlock3ValidPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey IsIPBlock4ValidPropertyKey =
           DependencyProperty.RegisterReadOnly("IsIPBlock4Valid", typeof(bool), typeof(SiCIPAddressTextBox),
           new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsIPBlockValidChanged)));

        public static readonly DependencyProperty IsIPBlock4ValidProperty = IsIPBlock4ValidPropertyKey.DependencyProperty;

        /// <summary>
        /// Has no callback of its own. It is written only by IsIPBlockValidChanged, as the AND of
        /// the four block flags, and it starts false like them.
        /// </summary>
        private static readonly DependencyPropertyKey IsIPAddressValidPropertyKey =
           DependencyProperty.RegisterReadOnly("IsIPAddressValid", typeof(bool), typeof(SiCIPAddressTextBox),
           new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsIPAddressValidProperty = IsIPAddressValidPropertyKey.DependencyProperty;


        /// <summary>
        /// Set true by the GotFocus handler and false by the LostFocus handler of any of the four
        /// blocks.
        /// </summary>
        private static readonly DependencyPropertyKey IsIPBlockFocusedPropertyKey =
           DependencyProperty.RegisterReadOnly("IsIPBlockFocused", typeof(bool), typeof(SiCIPAddressTextBox),
           new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsIPBlockFocusedProperty = IsIPBlockFocusedPropertyKey.DependencyProperty;




        /// <summary>
        /// Registered read-only, yet the public IsIPBlockFocusRequested setter passes this key to
        /// SetValue, so outside code can still set it. OnLoaded reads it once to decide whether to
        /// focus the first block.
        /// </summary>
        private static DependencyPropertyKey IsIPBlockFocusRequestedPropertyKey =
           DependencyProperty.RegisterReadOnly("IsIPBlockFocusRequested", typeof(bool), typeof(SiCIPAddressTextBox),
           new FrameworkPropertyMetadata(false));


        public static DependencyProperty IsIPBlockFocusRequestedProperty = IsIPBlockFocusRequestedPropertyKey.DependencyProperty;


        static SiCIPAddressTextBox()
        {
           

            // Points the default style key at this type, so WPF looks up a style keyed to
            // SiCIPAddressTextBox, and that style's template is where the four PART_ TextBoxes are
            // found.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCIPAddressTextBox),
                new FrameworkPropertyMetadata(typeof(SiCIPAddressTextBox)));
        }


        #region Fields


        /// <summary>
        /// A backing field for the IPString property.
        /// </summary>
        private string _IPString = string.Empty;

        /// <summary>
        /// Holds the reference to the IPBlock1 <see cref="TextBox"/> inside the template.
        /// </summary>
        private TextBox _ipBlock1TextBox = null;

        /// <summary>
        /// Holds the reference to the IPBlock2 <see cref="TextBox"/> inside the template.
        /// </summary>
        private TextBox _ipBlock2TextBox = null;

        /// <summary>
        /// Holds the reference to the IPBlock3 <see cref="TextBox"/> inside the template.
        /// </summary>
        private TextBox _ipBlock3TextBox = null;

        /// <summary>
        /// Holds the reference to the IPBlock4 <see cref="TextBox"/> inside the template.
        /// </summary>
        private TextBox _ipBlock4TextBox = null;


        /// <summary>
        /// Caches the last value read by getFocusedUiElement.
        /// </summary>
        private UIElement _elementWithFocus = null;
        /// <summary>
        /// Scratch state shared by the key, move and select helpers. Each handler overwrites it
        /// before use, and moveFocus relies on the caller having set it.
        /// </summary>
        private TextBox _focusedTextbox = null;

        /// <summary>
        /// Kept so that OnUnloaded can remove the same delegate instance that OnLoaded added.
        /// </summary>
        private DataObjectPastingEventHandler _pasteEventHandler = null;

        #endregion

        #region Constructors
        public SiCIPAddressTextBox()
        {
            // Setup and teardown happen in OnLoaded and OnUnloaded as mirrored pairs rather than
            // here, because the template is not applied yet at construction and Loaded and
            // Unloaded can fire more than once.
            this.Loaded += (sender, e) => { OnLoaded(e); };
            this.Unloaded += (sender, e) => { OnUnloaded(e); };
        }
        #endregion

        #region Methods

        protected virtual void OnLoaded(RoutedEventArgs e)
        {
          

            // Forces the template to be built, so that FindName in the validateTextBox methods can
            // see the parts.
            this.ApplyTemplate();

            // The && chain stops at the first missing part. With an incomplete template, no block
            // handlers are attached and setInitialValues, which dereferences all four blocks, is
            // never called.
            if (validateTextBox1() && validateTextBox2() && validateTextBox3() && validateTextBox4())
            {
                // The blocks are filled from Text before ipBlockTextChanged is attached, so this
                // first fill neither triggers auto-advance nor writes Text back.
                setInitialValues();
                this.TextChanged += SiCIPAddressTextBox_TextChanged;
                _ipBlock1TextBox.TextChanged += ipBlockTextChanged;
                _ipBlock2TextBox.TextChanged += ipBlockTextChanged;
                _ipBlock3TextBox.TextChanged += ipBlockTextChanged;
                _ipBlock4TextBox.TextChanged += ipBlockTextChanged;

                _ipBlock1TextBox.LostFocus += ipBlockLostFocus;
                _ipBlock2TextBox.LostFocus += ipBlockLostFocus;
                _ipBlock3TextBox.LostFocus += ipBlockLostFocus;
                _ipBlock4TextBox.LostFocus += ipBlockLostFocus;

                _ipBlock1TextBox.GotFocus += ipBlockGotFocus;
                _ipBlock2TextBox.GotFocus += ipBlockGotFocus;
                _ipBlock3TextBox.GotFocus += ipBlockGotFocus;
                _ipBlock4TextBox.GotFocus += ipBlockGotFocus;
            }

            // Added whether or not the parts were found. It is registered on the outer control,
            // and DataObject.Pasting bubbles, so pastes into any block reach it.
            _pasteEventHandler = new DataObjectPastingEventHandler(checkPastedInput);
            DataObject.AddPastingHandler(this, _pasteEventHandler);

            // The request is honoured only if block 1 exists and IsIPBlockFocusRequested is
            // already true when Loaded fires. Setting it later has no effect until the next
            // Loaded.
            if (_ipBlock1TextBox != null && this.IsIPBlockFocusRequested)
            {
                _ipBlock1TextBox.Focus();
            }

        }

        private void SiCIPAddressTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any change to Text, whether from code, a binding or getCompleteIP, re-splits it into
            // the four blocks.
            setInitialValues();
        }

        protected virtual void OnUnloaded(RoutedEventArgs e)
        {
            // When all four parts are cached, this removes every handler OnLoaded attached, so a
            // later Loaded does not subscribe them a second time.
            if (validateTextBox1() && validateTextBox2() && validateTextBox3() && validateTextBox4())
            {
                this.TextChanged -= SiCIPAddressTextBox_TextChanged;
                _ipBlock1TextBox.TextChanged -= ipBlockTextChanged;
                _ipBlock2TextBox.TextChanged -= ipBlockTextChanged;
                _ipBlock3TextBox.TextChanged -= ipBlockTextChanged;
                _ipBlock4TextBox.TextChanged -= ipBlockTextChanged;

                _ipBlock1TextBox.LostFocus -= ipBlockLostFocus;
                _ipBlock2TextBox.LostFocus -= ipBlockLostFocus;
                _ipBlock3TextBox.LostFocus -= ipBlockLostFocus;
                _ipBlock4TextBox.LostFocus -= ipBlockLostFocus;

                _ipBlock1TextBox.GotFocus -= ipBlockGotFocus;
                _ipBlock2TextBox.GotFocus -= ipBlockGotFocus;
                _ipBlock3TextBox.GotFocus -= ipBlockGotFocus;
                _ipBlock4TextBox.GotFocus -= ipBlockGotFocus;
            }

            // Removes the same delegate instance that OnLoaded stored.
            DataObject.RemovePastingHandler(this, _pasteEventHandler);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the width of the PointPartTextBox control that contains the dot symbol.
        /// </summary>
        /// <returns>
        /// The width of the PointBox.  The default is <strong>10.0</strong> device 
        /// independent units.
        /// </returns>
        public double PointBoxWidth
        {
            get { return (double)GetValue(PointBoxWidthProperty); }
            set { SetValue(PointBoxWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the border box.
        /// </summary>
        /// <returns>
        /// The width of the border box.  The default is <strong>5.0</strong> device independent units.
        /// </returns>
        public double BorderBoxWidth
        {
            get { return (double)GetValue(BorderBoxWidthProperty); }
            set { SetValue(BorderBoxWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the IPBlock PartTextBox controls.
        /// </summary>
        /// <returns>
        /// The width of the IPBlock.  The default is <strong>35.0</strong> device independent units.
        /// </returns>
        public double TextBoxWidth
        {
            get { return (double)GetValue(TextBoxWidthProperty); }
            set { SetValue(TextBoxWidthProperty, value); }
        }

        /// <summary>
        /// Gets whether or not the first block box of the IP address is valid.
        /// </summary>
        public bool IsIPBlock1Valid
        {
            get { return (bool)GetValue(IsIPBlock1ValidProperty); }
            // The private setter writes through the key, and every write that changes the value
            // triggers IsIPBlockValidChanged.
            private set { SetValue(IsIPBlock1ValidPropertyKey, value); }
        }

        /// <summary>
        /// Gets whether or not the second block box of the IP address is valid.
        /// </summary>
        public bool IsIPBlock2Valid
        {
            get { return (bool)GetValue(IsIPBlock2ValidProperty); }
            private set { SetValue(IsIPBlock2ValidPropertyKey, value); }
        }

        /// <summary>
        /// Gets whether or not the third block box of the IP address is valid.
        /// </summary>
        public bool IsIPBlock3Valid
        {
            get { return (bool)GetValue(IsIPBlock3ValidProperty); }
            private set { SetValue(IsIPBlock3ValidPropertyKey, value); }
        }

        /// <summary>
        /// Gets whether or not the fourth block box of the IP address is valid.
        /// </summary>
        public bool IsIPBlock4Valid
        {
            get { return (bool)GetValue(IsIPBlock4ValidProperty); }
            private set { SetValue(IsIPBlock4ValidPropertyKey, value); }
        }

        /// <summary>
        /// Gets whether the total input of the IP address is valid.
        /// </summary>
        public bool IsIPAddressValid
        {
            get { return (bool)GetValue(IsIPAddressValidProperty); }
            private set { SetValue(IsIPAddressValidPropertyKey, value); }
        }

        /// <summary>
        /// Gets whether any of the four block textboxes is focused.
        /// </summary>
        public bool IsIPBlockFocused
        {
            get { return (bool)GetValue(IsIPBlockFocusedProperty); }
            private set { SetValue(IsIPBlockFocusedPropertyKey, value); }
        }

        /// <summary>
        /// Gets and sets whether the first block textbox should be focused when the control is loaded.
        /// </summary>
        public bool IsIPBlockFocusRequested
        {
            get { return (bool)GetValue(IsIPBlockFocusRequestedProperty); }
            set { SetValue(IsIPBlockFocusRequestedPropertyKey, value); }
        }

        #endregion

        #region Event handlers
        /// <summary>
        /// Called after the validity of one of the IP blocks has changed.
        /// </summary>
        private static void IsIPBlockValidChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared by all four block flags, so it recomputes from all
            // four flags instead of using e.NewValue. Example: if blocks 1 to 3 are valid and
            // block 4 turns valid, the result is true; if any one block turns false, the result is
            // false.
            SiCIPAddressTextBox siCIPAddressTextBox = d as SiCIPAddressTextBox;
            if (siCIPAddressTextBox != null)
            {
                siCIPAddressTextBox.IsIPAddressValid = (siCIPAddressTextBox.IsIPBlock1Valid && siCIPAddressTextBox.IsIPBlock2Valid
                   && siCIPAddressTextBox.IsIPBlock3Valid && siCIPAddressTextBox.IsIPBlock4Valid);
            }
        }

        public void getCompleteIP()
        {
            if (IsIPAddressValid)
            {
                string ipStringMid = string.Format("{0}.{1}.{2}.{3}", this._ipBlock1TextBox.Text,
                       this._ipBlock2TextBox.Text, this._ipBlock3TextBox.Text, this._ipBlock4TextBox.Text);
                string ipString = ipStringMid.TrimEnd(new char[]{'.'});
                // Writing Text raises TextChanged, which runs setInitialValues and writes the
                // parsed blocks back into the four boxes.
                this.Text = ipString;
            }
        }


        /// <summary>
        /// Returns true at once if the part is already cached. Otherwise it searches the current
        /// template again, so a part missing at one call can still be found at a later one. Throws
        /// NullReferenceException if Template is null.
        /// </summary>
        private bool validateTextBox1()
        {
            if (this._ipBlock1TextBox != null)
                return true;

            this._ipBlock1TextBox = this.Template.FindName("PART_IPBlock1TextBox", this) as TextBox;
            if (this._ipBlock1TextBox != null)
                return true;

            return false;

        }
        /// <summary>
        /// Same cached lookup as validateTextBox1, for PART_IPBlock2TextBox.
        /// </summary>
        private bool validateTextBox2()
        {
            if (this._ipBlock2TextBox != null)
                return true;

            this._ipBlock2TextBox = this.Template.FindName("PART_IPBlock2TextBox", this) as TextBox;
            if (this._ipBlock2TextBox != null)
                return true;

            return false;

        }
        /// <summary>
        /// Same cached lookup as validateTextBox1, for PART_IPBlock3TextBox.
        /// </summary>
        private bool validateTextBox3()
        {
            if (this._ipBlock3TextBox != null)
                return true;

            this._ipBlock3TextBox = this.Template.FindName("PART_IPBlock3TextBox", this) as TextBox;
            if (this._ipBlock3TextBox != null)
                return true;

            return false;

        }
        /// <summary>
        /// Same cached lookup as validateTextBox1, for PART_IPBlock4TextBox.
        /// </summary>
        private bool validateTextBox4()
        {
            if (this._ipBlock4TextBox != null)
                return true;

            this._ipBlock4TextBox = this.Template.FindName("PART_IPBlock4TextBox", this) as TextBox;
            if (this._ipBlock4TextBox != null)
                return true;

            return false;

        }



        /// <summary>
        /// Handles the LostFocus event of the IP block text boxes.
        /// </summary>
        private void ipBlockLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                // Normalisation is skipped only when IsNullOrEmpty reports all four blocks as
                // empty, so a control that was never typed in stays blank.
                if (!_ipBlock1TextBox.Text.IsNullOrEmpty() || !_ipBlock2TextBox.Text.IsNullOrEmpty() || !_ipBlock3TextBox.Text.IsNullOrEmpty() || !_ipBlock4TextBox.Text.IsNullOrEmpty())
                {
                    e.Handled = true;
                    uint ip;
                    // Values above 255 are clamped. Example: leaving a block holding "300" turns
                    // it into "255".
                    if (uint.TryParse(textBox.Text, out ip))
                    {
                        if (ip > 255)
                        {
                            textBox.Text = "255";
                        }
                    }
                    else
                    {
                        // Anything uint.TryParse rejects becomes "0", including an empty block or
                        // a number beyond uint's range such as "5000000000". Example: an empty
                        // block 3 next to a filled block 1 becomes "0". The write raises
                        // ipBlockTextChanged, which revalidates the block.
                        textBox.Text = "0";
                    }
                }
            }

            // reset focus status
            this.IsIPBlockFocused = false;
        }

        /// <summary>
        /// Handles the GotFocus event of the IP block text boxes.
        /// </summary>
        private void ipBlockGotFocus(object sender, RoutedEventArgs e)
        {
            // set focus status
            this.IsIPBlockFocused = true;
        }

        /// <summary>
        /// Handles the TextChanged event of the IP block text boxes.
        /// </summary>
        private void ipBlockTextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs on every text change in a block, including the writes made by setInitialValues
            // and ipBlockLostFocus.
            System.Windows.Controls.TextBox textBox = sender as System.Windows.Controls.TextBox;
            if (textBox != null)
            {
                // Marking the event handled stops the block's TextChanged from bubbling to the
                // outer control's own TextChanged handler. Without this, Text would be re-split
                // into the blocks on every keystroke.
                e.Handled = true;

                bool isValid;
                uint ip;
                // Auto-advance happens only for a valid block and never from block 4.
                // continueInNextTextbox also requires the caret to be at index 3.
                if (TryParseIPAddressBlock(textBox.Text, out ip))
                {
                    isValid = true;
                    if (!textBox.Equals(_ipBlock4TextBox))
                    {
                        continueInNextTextbox();
                    }

                }
                else
                {
                    isValid = false;
                }

                // Blocks are identified by reference against the cached parts. A sender that
                // matches none of them updates no flag, but getCompleteIP still runs.
                if (textBox.Equals(_ipBlock1TextBox))
                {
                    IsIPBlock1Valid = isValid;
                }
                else if (textBox.Equals(_ipBlock2TextBox))
                {
                    IsIPBlock2Valid = isValid;
                }
                else if (textBox.Equals(_ipBlock3TextBox))
                {
                    IsIPBlock3Valid = isValid;
                }
                else if (textBox.Equals(_ipBlock4TextBox))
                {
                    IsIPBlock4Valid = isValid;
                }


                // Notify
                getCompleteIP();
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// For each of the first four dot-separated parts, the text is kept only if
        /// TryParseIPAddressBlock accepts it, and is blanked otherwise. Example: "10.300.5" gives
        /// blocks "10", "", "5" and "", with flags true, false and true. Block 4's flag is left
        /// unchanged because only three parts exist.
        /// </summary>
        private void setInitialValues()
        {
            string[] ips = { string.Empty, string.Empty, string.Empty, string.Empty };
            string[] addressparts = this.Text.Split('.');
            // Parts beyond the fourth are ignored, and the flags of missing parts keep their
            // previous values.
            for (int i = 0; i < 4 && i < addressparts.Length; i++)
            {
                bool isvalid;
                uint ip;
                isvalid = TryParseIPAddressBlock(addressparts[i], out ip);

                if (isvalid)
                {
                    ips[i] = (addressparts[i]);
                }

                switch (i)
                {
                    case 0:
                        IsIPBlock1Valid = isvalid;
                        break;
                    case 1:
                        IsIPBlock2Valid = isvalid;
                        break;
                    case 2:
                        IsIPBlock3Valid = isvalid;
                        break;
                    case 3:
                        IsIPBlock4Valid = isvalid;
                        break;
                }
            }
            // Once the block handlers are attached, each assignment that changes a block's text
            // raises ipBlockTextChanged for that block.
            _ipBlock1TextBox.Text = ips[0];
            _ipBlock2TextBox.Text = ips[1];
            _ipBlock3TextBox.Text = ips[2];
            _ipBlock4TextBox.Text = ips[3];
        }

        /// <summary>
        /// Tries to parse the input string as valid IP address.
        /// </summary>
        /// <param name="ipAddress">The input string.</param>
        /// <param name="blocks">The result of the parsing.</param>
        /// <returns>True if the input string is a valid IP address; otherwise false.</returns>
        public static bool TryParseIPAddress(string ipAddress, out uint[] blocks)
        {
            bool parsed = true;
            string[] groups = ipAddress.Split('.');

            if (groups.Length == 4)
            {
                blocks = new uint[4];
                for (int i = 0; i < 4; i++)
                {
                    if (!TryParseIPAddressBlock(groups[i], out blocks[i]))
                    {
                        blocks = null;
                        parsed = false;
                        break;
                    }
                }
            }
            else
            {
                blocks = null;
                parsed = false;
            }

            return parsed;
        }

        /// <summary>
        /// Tries to parse the input string as valid IP address block.
        /// </summary>
        /// <param name="block">The input string.</param>
        /// <param name="value">The result of the parsing.</param>
        /// <returns>True if the input string is a valid IP address block; otherwise false.</returns>
        public static bool TryParseIPAddressBlock(string block, out uint value)
        {
            // Accepts 0 through 255. "255" gives true, "256" gives false with value left at 256,
            // and "" gives false because uint.TryParse rejects empty text.
            return uint.TryParse(block, out value) && value < 256;
        }

        private void continueInNextTextbox()
        {
            // Reads the keyboard focus rather than the event sender, so it acts on whichever block
            // currently holds focus.
            this._focusedTextbox = (this.getFocusedUiElement()) as TextBox;
            if (this._focusedTextbox != null)
            {
                // Advances only when the caret sits at index 3, just after a third character.
                // Example: typing "192" jumps to the next block, while "25" stays put.
                if (this._focusedTextbox.CaretIndex == 3)
                {
                    moveFocus(FocusNavigationDirection.Right);
                    // After moveFocus, the newly focused box is re-read and its caret is set to 0.
                    this._focusedTextbox = (this.getFocusedUiElement()) as TextBox;
                    if (this._focusedTextbox != null)
                    {
                        this._focusedTextbox.Focus();
                        this._focusedTextbox.CaretIndex = 0;
                        // The whole existing text of the next block is selected, so the next typed
                        // digits replace it.
                        if (this._focusedTextbox.Text.Length > 0)
                            this._focusedTextbox.Select(0, (this._focusedTextbox.Text.Length));
                    }
                }
            }
        }

        private UIElement getFocusedUiElement()
        {
            // Returns null when Keyboard.FocusedElement is null or is not a UIElement, and callers
            // then skip their work.
            this._elementWithFocus = Keyboard.FocusedElement as UIElement;

            return this._elementWithFocus;

        }

        private void moveFocus(FocusNavigationDirection direction)
        {
            TraversalRequest req = new TraversalRequest(direction);
            // Asks WPF for directional navigation from the current box, then takes whatever
            // element now holds keyboard focus. _focusedTextbox must be non-null here.
            this._focusedTextbox.MoveFocus(req);
            this._focusedTextbox = (Keyboard.FocusedElement) as TextBox;
            // If the newly focused element is not a TextBox, _focusedTextbox becomes null and no
            // caret is placed.
            if (this._focusedTextbox != null)
            {
                this._focusedTextbox.Focus();
                // Moving left puts the caret at the end of the text and moving right puts it at
                // the start, so arrow keys and backspace continue across block boundaries.
                if (direction == FocusNavigationDirection.Left)
                {
                    this._focusedTextbox.CaretIndex = this._focusedTextbox.Text.Length;
                }
                else if (direction == FocusNavigationDirection.Right)
                {
                    this._focusedTextbox.CaretIndex = 0;
                }
            }


        }

        private void selectText()
        {
            // Selects the whole text of the focused block. Empty blocks are skipped because there
            // is nothing to select.
            this._focusedTextbox = (this.getFocusedUiElement()) as TextBox;
            if (this._focusedTextbox != null)
            {
                if (this._focusedTextbox.Text.Length > 0)
                {
                    this._focusedTextbox.Select(0, (this._focusedTextbox.Text.Length));
                }
            }
        }


        #endregion

        #region Overrides

        /// <summary>
        /// Handles the <see cref="FrameworkElement.GotFocus"/> routed event that occurs when the keyboard focus enters this element.
        /// </summary>
        /// <param name="e">The event data for the event.</param>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // Passes focus on to the first block whenever this control's OnGotFocus runs. It does
            // nothing before that part has been found.
            if (this._ipBlock1TextBox != null) this._ipBlock1TextBox.Focus();
        }

        /// <summary>
        /// Called before the PreviewKeyDown event occurs.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Tab is handled for the whole control, whichever block has focus. Shift+Tab navigates
            // backwards starting from block 1, and Tab navigates forwards starting from block 4,
            // so Tab never steps between blocks.
            if (e.Key == Key.Tab)
            {
                // Checks the Down bit for either Shift key to tell Shift+Tab from Tab.
                if ((Keyboard.GetKeyStates(Key.LeftShift) & KeyStates.Down) > 0 || (Keyboard.GetKeyStates(Key.RightShift) & KeyStates.Down) > 0)
                {
                    // Back
                    if(this._ipBlock1TextBox != null) this._ipBlock1TextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                }
                else
                {
                    // Forth
                    if(this._ipBlock4TextBox != null) this._ipBlock4TextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                e.Handled = true;
                return;
            }

            // Period and Space act as separators. With no selection and a non-empty block, focus
            // moves right and the next block's text is selected. The key is swallowed whenever a
            // TextBox has focus, so no dot or space is typed.
            if (e.Key == Key.OemPeriod || e.Key == Key.Space)
            {
                this._focusedTextbox = (this.getFocusedUiElement()) as TextBox;

                if (this._focusedTextbox != null)
                {
                    if (this._focusedTextbox.SelectedText.Length == 0)
                    {
                        if (this._focusedTextbox.Text.Length > 0)
                        {
                            moveFocus(FocusNavigationDirection.Right);
                            selectText();
                        }
                    }
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Left)
            {
                this._focusedTextbox = (this.getFocusedUiElement()) as TextBox;

                if (this._focusedTextbox != null)
                {
                    // Left leaves a block only from caret 0 and never from block 1. Elsewhere the
                    // arrow moves the caret inside the block as usual.
                    if ((this._focusedTextbox.CaretIndex == 0) && !(this._focusedTextbox.Equals(_ipBlock1TextBox)))
                    {
                        moveFocus(FocusNavigationDirection.Left);
                        e.Handled = true;
                    }
                }
            }

            else if (e.Key == Key.Right)
            {
                this._focusedTextbox = (this.getFocusedUiElement()) as TextBox;

                if (this._focusedTextbox != null)
                {
                    // Right leaves a block only when the caret is at the end of its text, and
                    // never from block 4. Example: with "19" and the caret at 2, focus moves to
                    // the next block.
                    if ((this._focusedTextbox.CaretIndex == this._focusedTextbox.Text.Length) && !(this._focusedTextbox.Equals(_ipBlock4TextBox)))
                    {
                        moveFocus(FocusNavigationDirection.Right);
                        e.Handled = true;
                    }
                }
            }

            else if (e.Key == Key.Back)
            {
                this._focusedTextbox = (this.getFocusedUiElement()) as TextBox;

                if (this._focusedTextbox != null)
                {
                    // Backspace at caret 0 with no selection steps back to the end of the previous
                    // block instead of deleting. Because the key is handled, this press removes no
                    // character there.
                    if ((this._focusedTextbox.CaretIndex) == 0 && !(this._focusedTextbox.Equals(_ipBlock1TextBox)) && (this._focusedTextbox.SelectedText.Length == 0))
                    {
                        moveFocus(FocusNavigationDirection.Left);
                        e.Handled = true;
                    }
                }

            }

            else if (e.Key == Key.Delete)
            {
                base.OnPreviewKeyDown(e);
            }

        }

        /// <summary>
        /// Called before the TextInput event occurs.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);

            // Typed text reaches a block only if int.TryParse accepts it, so letters, dots and
            // spaces are dropped. Example: "7" passes, while "a" and "-" are blocked.
            if (!validateInputText(e.Text))
            {
                e.Handled = true;
            }
        }

        protected void checkPastedInput(object sender, DataObjectPastingEventArgs e)
        {

            // Data that is not a string cancels the paste.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                string text = e.DataObject.GetData(typeof(String)).ToString();
                // Pastes longer than three characters are cancelled outright. Shorter ones need
                // every character accepted by validateInputText. Example: "192" is pasted, while
                // "1.2" and "1921" are cancelled.
                if (text.Length > 3)
                    e.CancelCommand();
                else
                {
                    foreach (char c in text)
                    {
                        if (!validateInputText(c.ToString()))
                        {
                            e.CancelCommand();
                            break;
                        }
                    }
                }



            }
            else
                e.CancelCommand();
        }

        protected bool validateInputText(string inputText)
        {
            bool isValid = false;

            int myInt;


            // Whole multi-character strings pass as long as int.TryParse reads them as a single
            // int.
            isValid = int.TryParse(inputText, out myInt);
            return isValid;
        }



        /// <summary>
        /// Maps an X position to a sector index. Each interval of TextBoxWidth + PointBoxWidth
        /// counts as one block. The index is odd when an interval boundary falls between x - 1 and
        /// x + PointBoxWidth, near a block's right end, and even otherwise.
        /// </summary>
        private sector getSector(double mouseposition)
        {
            int result = -1;
            double interval = TextBoxWidth + PointBoxWidth;
            // With a zero interval the result stays -1, which matches no sector case in OnMouseUp.
            if (interval != 0)
            {
                double intervalindex = (mouseposition - 1) / interval;
                double intervalindexPoint = (mouseposition + PointBoxWidth) / interval;
                // Example with the defaults (interval 45): x = 20 gives floors 0 and 0, so 0. x =
                // 40 gives 39/45 and 50/45, floors 0 and 1, so 1. x = 50 gives floors 1 and 1, so
                // 2.
                if (Math.Floor(intervalindex) != Math.Floor(intervalindexPoint))
                {
                    result = (int)(Math.Floor(intervalindex) * 2) + 1;
                }
                else
                {
                    result = (int)(Math.Floor(intervalindex) * 2);
                }
            }

            return (sector)result;
        }


        protected override void OnMouseUp(MouseButtonEventArgs e)
        {

            if (e.ChangedButton == MouseButton.Left)     //only the left mouse-button will move the focus
            {
                base.OnMouseUp(e);

                Point mousePointer = e.GetPosition(this);
                double oneBlockmaxWidth = this._ipBlock1TextBox.Width;
                // Width is NaN unless set explicitly, and then both comparisons are false and
                // clicks do nothing. Sector values outside 0 to 7, such as positions beyond four
                // intervals, match no case.
                if (mousePointer.X < this.Width && mousePointer.X > 0)
                {
                    // Even sectors focus their block with the caret at the start, and odd sectors
                    // with the caret at the end of its text. A block that already has focus is
                    // left alone.
                    switch (getSector(mousePointer.X))
                    {

                        case sector.IpBox1vorne:
                            if (!this._ipBlock1TextBox.IsFocused)
                            {
                                this._ipBlock1TextBox.Focus();
                                this._ipBlock1TextBox.CaretIndex = 0;
                            }
                            break;

                        case sector.IpBox1hinten:
                            if (!this._ipBlock1TextBox.IsFocused)
                            {
                                this._ipBlock1TextBox.Focus();
                                this._ipBlock1TextBox.CaretIndex = this._ipBlock1TextBox.Text.Length;
                            }
                            break;

                        case sector.IpBox2vorne:
                            if (!this._ipBlock2TextBox.IsFocused)
                            {
                                this._ipBlock2TextBox.Focus();
                                this._ipBlock2TextBox.CaretIndex = 0;
                            }
                            break;

                        case sector.IpBox2hinten:
                            if (!this._ipBlock2TextBox.IsFocused)
                            {
                                this._ipBlock2TextBox.Focus();
                                this._ipBlock2TextBox.CaretIndex = this._ipBlock2TextBox.Text.Length; ;
                            }
                            break;

                        case sector.IpBox3vorne:
                            if (!this._ipBlock3TextBox.IsFocused)
                            {
                                this._ipBlock3TextBox.Focus();
                                this._ipBlock3TextBox.CaretIndex = 0;
                            }
                            break;

                        case sector.IpBox3hinten:
                            if (!this._ipBlock3TextBox.IsFocused)
                            {
                                this._ipBlock3TextBox.Focus();
                                this._ipBlock3TextBox.CaretIndex = this._ipBlock3TextBox.Text.Length; ;
                            }
                            break;

                        case sector.IpBox4vorne:
                            if (!this._ipBlock4TextBox.IsFocused)
                            {
                                this._ipBlock4TextBox.Focus();
                                this._ipBlock4TextBox.CaretIndex = 0;
                            }
                            break;

                        case sector.IpBox4hinten:
                            if (!this._ipBlock4TextBox.IsFocused)
                            {
                                this._ipBlock4TextBox.Focus();
                                this._ipBlock4TextBox.CaretIndex = this._ipBlock4TextBox.Text.Length; ;
                            }
                            break;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// The values are the indices getSector computes: two per block in block order, even for
        /// the members ending in vorne and odd for those ending in hinten.
        /// </summary>
        private enum sector
        {
            IpBox1vorne = 0,
            IpBox1hinten = 1,
            IpBox2vorne = 2,
            IpBox2hinten = 3,
            IpBox3vorne = 4,
            IpBox3hinten = 5,
            IpBox4vorne = 6,
            IpBox4hinten = 7
        }
    }
}
