/*
 * Builds a settings menu with four tabs (audio, graphics, interface, controls), each filled by a
 * Build method that reads current values from PiperMain.p.settings and takes default values from a
 * fresh Settings instance. Change callbacks write the new value into settings, push it to the
 * running game where it matters, and save. Each Build method collects one reset action per row
 * into a list, and its "Reset to Defaults" bar runs that list. Most resets just assign the
 * control's value so the row's own change callback does the applying and saving. The controls tab
 * also polls on a schedule to capture a new key binding for a clicked row.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SettingsPanel : MenuViewPanel
{
    /// <summary>
    /// State for one key-binding row: the dictionary key it is saved under, a getter and setter
    /// into the live PiperInput, the default bind to compare against, and the button whose text
    /// shows either the bind or the capture prompt.
    /// </summary>
    private class BindingRow
    {
        public string key;
        public System.Func<PiperInputBind> get;
        public System.Action<PiperInputBind> set;
        public PiperInputBind defaultBind;
        public Button button;
    }

    /// <summary>
    /// Tabs and content panels are created in matching order and paired by index through the two
    /// arrays. Which panel shows is left to the stylesheet's "selected" and "active" classes.
    /// </summary>
    public SettingsPanel()
    {
        AddToClassList("menu-view-panel--settings");

        var title = new Label("Settings");
        title.AddToClassList("load-game-title");
        Add(title);

        var tabBar = new VisualElement();
        tabBar.AddToClassList("settings-tab-bar");
        Add(tabBar);

        var audioContent = MakeContent();
        var graphicsContent = MakeContent();
        var interfaceContent = MakeContent();
        var controlsContent = MakeContent();
        Add(audioContent);
        Add(graphicsContent);
        Add(interfaceContent);
        Add(controlsContent);

        var audioTab = MakeTab("Audio");
        var graphicsTab = MakeTab("Graphics");
        var interfaceTab = MakeTab("Interface");
        var controlsTab = MakeTab("Controls");
        tabBar.Add(audioTab);
        tabBar.Add(graphicsTab);
        tabBar.Add(interfaceTab);
        tabBar.Add(controlsTab);

        var tabs = new[] { audioTab, graphicsTab, interfaceTab, controlsTab };
        var contents = new[] { audioContent, graphicsContent, interfaceContent, controlsContent };

        // Marks only tab index and content index as selected and active, and clears the class on
        // all others. For example, SelectTab(2) leaves Interface as the only active panel.
        void SelectTab(int index)
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].EnableInClassList("selected", i == index);
                contents[i].EnableInClassList("active", i == index);
            }
        }

        audioTab.RegisterCallback<ClickEvent>(evt => SelectTab(0));
        graphicsTab.RegisterCallback<ClickEvent>(evt => SelectTab(1));
        interfaceTab.RegisterCallback<ClickEvent>(evt => SelectTab(2));
        controlsTab.RegisterCallback<ClickEvent>(evt => SelectTab(3));

        BuildAudio(audioContent);
        BuildGraphics(graphicsContent);
        BuildInterface(interfaceContent);
        // The panel itself is passed in so the binding poll can end a capture when this panel
        // loses its "visible" class.
        BuildControls(controlsContent, this);

        // Starts on the Audio tab. Without this call, no content panel would carry "active".
        SelectTab(0);
    }

    static Button MakeTab(string text)
    {
        var button = new Button();
        button.text = text;
        button.AddToClassList("settings-tab");
        return button;
    }

    static VisualElement MakeContent()
    {
        var panel = new VisualElement();
        panel.AddToClassList("settings-content");
        return panel;
    }

    /// <summary>
    /// Master volume is also written to AudioListener.volume at once. Music volume is pushed
    /// through null-conditionals, so it still saves when no game or music manager exists.
    /// </summary>
    static void BuildAudio(VisualElement content)
    {
        var settings = PiperMain.p.settings;
        // A new Settings supplies the defaults that the Reset buttons restore, so defaults come
        // from its initial field values rather than from the saved file.
        var defaults = new Settings();
        var resets = new System.Collections.Generic.List<System.Action>();

        // The slider stores 0 to 1 and displays a rounded percent, so 0.756 shows as "76%".
        resets.Add(AddSliderRow(content, "Master Volume", 0f, 1f, settings.masterVolume, defaults.masterVolume,
            v => $"{Mathf.RoundToInt(v * 100f)}%",
            v =>
            {
                PiperMain.p.settings.masterVolume = v;
                AudioListener.volume = v;
                PiperMain.p.settings.save();
            }));

        resets.Add(AddSliderRow(content, "Music Volume", 0f, 1f, settings.musicVolume, defaults.musicVolume,
            v => $"{Mathf.RoundToInt(v * 100f)}%",
            v =>
            {
                PiperMain.p.settings.musicVolume = v;
                PiperMain.p.game?.musicManager?.SetMusicVolume(v);
                PiperMain.p.settings.save();
            }));

        AddResetBar(content, resets);
    }

    static void BuildGraphics(VisualElement content)
    {
        var settings = PiperMain.p.settings;
        var defaults = new Settings();
        var resets = new System.Collections.Generic.List<System.Action>();

        // The three frame rate controls depend on each other, so they are built by hand instead of
        // through AddSliderRow, and RefreshFpsRows decides which rows are shown.
        var vsyncToggle = new Toggle { value = settings.vsyncEnabled };
        var limitFpsToggle = new Toggle { value = settings.limitFramerate };
        var targetFpsField = new IntegerField { value = settings.targetFramerate };

        var vsyncRow = MakeToggleRow("VSync", vsyncToggle, defaults.vsyncEnabled);
        var limitFpsRow = MakeToggleRow("Limit Framerate", limitFpsToggle, defaults.limitFramerate);
        var targetFpsRow = MakeIntRow("Target Framerate", targetFpsField, defaults.targetFramerate);

        content.Add(vsyncRow);
        content.Add(limitFpsRow);
        content.Add(targetFpsRow);

        // Each reset only sets a control value, so the change callbacks below apply and save it.
        // Setting a value equal to the current one raises no change event, so that case does
        // nothing.
        resets.Add(() => vsyncToggle.value = defaults.vsyncEnabled);
        resets.Add(() => limitFpsToggle.value = defaults.limitFramerate);
        resets.Add(() => targetFpsField.value = defaults.targetFramerate);

        vsyncToggle.RegisterValueChangedCallback(evt =>
        {
            PiperMain.p.settings.vsyncEnabled = evt.newValue;
            PiperMain.p.ApplyDisplaySettings();
            PiperMain.p.settings.save();
            RefreshFpsRows();
        });
        limitFpsToggle.RegisterValueChangedCallback(evt =>
        {
            PiperMain.p.settings.limitFramerate = evt.newValue;
            PiperMain.p.ApplyDisplaySettings();
            PiperMain.p.settings.save();
            RefreshFpsRows();
        });
        targetFpsField.RegisterValueChangedCallback(evt =>
        {
            // Clamps to at least 1. Typing 0 or -30 stores 1 and rewrites the field with
            // SetValueWithoutNotify, so this callback does not run again for the corrected value.
            int value = Mathf.Max(1, evt.newValue);
            if (value != evt.newValue) targetFpsField.SetValueWithoutNotify(value);
            PiperMain.p.settings.targetFramerate = value;
            PiperMain.p.ApplyDisplaySettings();
            PiperMain.p.settings.save();
        });

        // VSync on hides both frame rate rows. With VSync off, Limit Framerate is shown, and
        // Target Framerate is shown only when limiting is on. Runs once at build time and after
        // either toggle changes.
        void RefreshFpsRows()
        {
            limitFpsRow.style.display = vsyncToggle.value ? DisplayStyle.None : DisplayStyle.Flex;
            targetFpsRow.style.display = vsyncToggle.value || !limitFpsToggle.value
                ? DisplayStyle.None
                : DisplayStyle.Flex;
        }

        RefreshFpsRows();

        // The slider is limited to 0.15 to 0.65 and shown as a percent, so 0.4 displays as "40%".
        resets.Add(AddSliderRow(content, "Ambient Light", 0.15f, 0.65f, settings.ambientBrightness, defaults.ambientBrightness,
            v => $"{Mathf.RoundToInt(v * 100f)}%",
            v =>
            {
                PiperMain.p.settings.ambientBrightness = v;
                PiperMain.p.ApplyDisplaySettings();
                PiperMain.p.settings.save();
            }));

        AddResetBar(content, resets);
    }

    static void BuildInterface(VisualElement content)
    {
        var settings = PiperMain.p.settings;
        var defaults = new Settings();
        var resets = new System.Collections.Generic.List<System.Action>();

        // One tooltip preview is shared by the skin row, the font row and the scroll view below.
        // That way skin and font changes are visible right away.
        var preview = TooltipPreview.Build();
        // The "hud-font-normal" class mirrors the saved font size. The font row's callback keeps
        // it in step afterwards.
        preview.EnableInClassList("hud-font-normal", settings.hudFontSize == HudFontSize.Normal);
        preview.AddToClassList("skin-scope");
        ApplyPreviewSkin(preview);
        resets.Add(AddSkinRow(content, preview));

        // Options are every HudFontSize value in declaration order. ApplyHudSettings saves and
        // then notifies UI listeners.
        resets.Add(AddChoiceRow(content, "Font Size",
            (HudFontSize[])System.Enum.GetValues(typeof(HudFontSize)),
            v => v.ToString(),
            settings.hudFontSize, defaults.hudFontSize,
            v =>
            {
                PiperMain.p.settings.hudFontSize = v;
                preview.EnableInClassList("hud-font-normal", v == HudFontSize.Normal);
                ApplyHudSettings();
            }));

        resets.Add(AddChoiceRow(content, "HUD Aspect Ratio",
            (HudAspect[])System.Enum.GetValues(typeof(HudAspect)),
            v => v.DisplayName(),
            settings.hudAspect, defaults.hudAspect,
            v =>
            {
                PiperMain.p.settings.hudAspect = v;
                ApplyHudSettings();
            }));

        // liveValue is set because the label includes a horizontal angle that depends on the
        // current screen size, which can change without the slider moving.
        resets.Add(AddSliderRow(content, "Field of View", 60f, 110f, settings.fieldOfView, defaults.fieldOfView,
            v => $"{Mathf.RoundToInt(v)}° ({HorizontalFov(v)}° horiz)",
            v =>
            {
                PiperMain.p.settings.fieldOfView = v;
                PiperMain.p.game?.playerObject?.ApplySettings(PiperMain.p.settings);
                PiperMain.p.settings.save();
            },
            liveValue: true));

        // The preview is placed after the rows, inside its own scroll view, so a tall tooltip does
        // not push the reset bar out of reach.
        var captionLabel = new Label("Preview");
        captionLabel.AddToClassList("settings-preview-caption");
        content.Add(captionLabel);

        var captionScroll = new ScrollView(ScrollViewMode.Vertical);
        captionScroll.AddToClassList("settings-preview-scroll");
        captionScroll.Add(preview);
        content.Add(captionScroll);

        AddResetBar(content, resets);
    }

    /// <summary>
    /// Falls back to the default HUD skin when none is chosen. It clears the preview's sheets
    /// first, so switching skins replaces the styles instead of stacking them.
    /// </summary>
    static void ApplyPreviewSkin(VisualElement preview)
    {
        var hud = UiSkins.Chosen(UiSurface.Hud);
        if (hud is null) hud = UiSkins.LoadDefault(UiSurface.Hud);
        preview.styleSheets.Clear();
        foreach (var sheet in hud.sheets) preview.styleSheets.Add(sheet);
    }

    static System.Action AddSkinRow(VisualElement content, VisualElement preview)
    {
        // Loads every UiSkin under the "UiSkins" resources path, keeps only HUD skins, and sorts
        // them by ordinal name. The names list stays index-aligned with skins.
        var skins = new System.Collections.Generic.List<UiSkin>(Resources.LoadAll<UiSkin>("UiSkins"));
        skins.RemoveAll(k => k.surface != UiSurface.Hud);
        skins.Sort((a, b) => string.Compare(a.name, b.name, System.StringComparison.Ordinal));
        // The display name drops as many leading characters as "Hud" has, so an asset named
        // "HudDark" is listed as "Dark".
        string SkinName(UiSkin k) => k.name.Substring(UiSurface.Hud.ToString().Length);
        var names = skins.ConvertAll(SkinName);

        var row = new VisualElement();
        row.AddToClassList("settings-row");
        var label = new Label("Skin");
        label.AddToClassList("settings-row-label");
        row.Add(label);

        // An empty saved hudSkin means "Default". A saved name that is not in the list gives
        // IndexOf -1, which Max turns into index 0, the first sorted entry.
        string current = string.IsNullOrEmpty(PiperMain.p.settings.hudSkin) ? "Default" : PiperMain.p.settings.hudSkin;
        var dropdown = new DropdownField(names, Mathf.Max(0, names.IndexOf(current)));
        dropdown.AddToClassList("settings-dropdown");
        row.Add(dropdown);

        void Apply(string name)
        {
            // "Default" is saved as an empty string and resets the HUD skin. Any other name is
            // matched back to its UiSkin through the parallel lists.
            PiperMain.p.settings.hudSkin = name == "Default" ? "" : name;
            if (name == "Default") UiSkins.ResetSkin(UiSurface.Hud);
            else UiSkins.SetSkin(UiSurface.Hud, skins[names.IndexOf(name)]);
            ApplyPreviewSkin(preview);
            ApplyHudSettings();
        }

        dropdown.RegisterValueChangedCallback(evt => Apply(evt.newValue));
        // Assigning the dropdown value raises the change event, so Apply runs. If the value is
        // already "Default", nothing happens.
        var resetButton = new Button(() => dropdown.value = "Default");
        resetButton.text = "Reset";
        resetButton.AddToClassList("settings-reset-btn");
        row.Add(resetButton);

        content.Add(row);

        return () => dropdown.value = "Default";
    }

    /// <summary>
    /// Converts vertical FOV to horizontal with 2·atan(tan(v/2)·aspect). For example, 90° on a 16:9
    /// screen gives 2·atan(1.778), about 121°.
    /// </summary>
    static int HorizontalFov(float verticalDegrees)
    {
        float aspect = (float)Screen.width / Screen.height;
        return Mathf.RoundToInt(2 * Mathf.Atan(Mathf.Tan(verticalDegrees * 0.5f * Mathf.Deg2Rad) * aspect) * Mathf.Rad2Deg);
    }

    /// <summary>
    /// Saves before notifying, so anything that rereads settings on the notification sees the
    /// stored values.
    /// </summary>
    static void ApplyHudSettings()
    {
        PiperMain.p.settings.save();
        UiSettings.NotifyChanged();
    }

    /// <summary>
    /// The reset button only assigns the toggle value, so the caller's change callback on the
    /// toggle is what applies and saves it.
    /// </summary>
    static VisualElement MakeToggleRow(string labelText, Toggle toggle, bool defaultValue)
    {
        var row = new VisualElement();
        row.AddToClassList("settings-row");

        var label = new Label(labelText);
        label.AddToClassList("settings-row-label");
        row.Add(label);
        row.Add(toggle);

        // spacer pushes the button to the right edge of the panel
        var spacer = new VisualElement();
        spacer.style.flexGrow = 1f;
        row.Add(spacer);

        var resetButton = new Button(() => toggle.value = defaultValue);
        resetButton.text = "Reset";
        resetButton.AddToClassList("settings-reset-btn");
        row.Add(resetButton);

        return row;
    }

    /// <summary>
    /// The reset assigns the field value and goes through its change callback. For the target
    /// framerate, that callback also applies the minimum of 1.
    /// </summary>
    static VisualElement MakeIntRow(string labelText, IntegerField field, int defaultValue)
    {
        var row = new VisualElement();
        row.AddToClassList("settings-row");

        var label = new Label(labelText);
        label.AddToClassList("settings-row-label");
        row.Add(label);
        row.Add(field);

        var resetButton = new Button(() => field.value = defaultValue);
        resetButton.text = "Reset";
        resetButton.AddToClassList("settings-reset-btn");
        row.Add(resetButton);

        return row;
    }

    /// <summary>
    /// Closures below share the local capture state. capturing holds at most one row at a time, and
    /// null means no capture is in progress.
    /// </summary>
    static void BuildBindings(VisualElement content, VisualElement scroll, VisualElement panel,
        System.Collections.Generic.List<System.Action> resets)
    {
        var bindLabel = new Label("Key Bindings");
        bindLabel.AddToClassList("settings-preview-caption");
        scroll.Add(bindLabel);

        var input = PiperMain.p.input;
        var defaults = new PiperInput();

        BindingRow capturing = null;
        int captureStartFrame = 0; // the click that starts a capture must not count as the capture
        // Holds the frame in which a capture ended. StartCapture refuses to begin in that same
        // frame, so the input that ends one capture cannot immediately start another.
        int captureEndFrame = -1;

        void RefreshButton(BindingRow bindingRow)
        {
            bool isCapturing = capturing == bindingRow;
            bindingRow.button.text = isCapturing ? "Press a key..." : PiperInputText.BindName(bindingRow.get());
            bindingRow.button.EnableInClassList("capturing", isCapturing);
        }

        // Writes the bind into the live input, then saves only overrides. A bind equal to the
        // default removes its key from keyboardControls, and any other bind is stored under the
        // row's key.
        void ApplyBind(BindingRow bindingRow, PiperInputBind bind)
        {
            var settings = PiperMain.p.settings;
            bindingRow.set(bind);

            if (bind.Equals(bindingRow.defaultBind))
                settings.keyboardControls.Remove(bindingRow.key);
            else
                settings.keyboardControls[bindingRow.key] = bind;

            settings.save();
            RefreshButton(bindingRow);
        }

        // Clears capturing before refreshing, so the ended row's button shows its bind name again
        // instead of the prompt.
        void EndCapture()
        {
            var ended = capturing;
            capturing = null;
            captureEndFrame = Time.frameCount;
            if (ended != null) RefreshButton(ended);
        }

        void AddBindingRow(string key, string label,
            System.Func<PiperInputBind> get, System.Action<PiperInputBind> set,
            PiperInputBind defaultBind)
        {
            var bindingRow = new BindingRow { key = key, get = get, set = set, defaultBind = defaultBind };

            var row = new VisualElement();
            row.AddToClassList("settings-row");

            var labelEl = new Label(label);
            labelEl.AddToClassList("settings-row-label");
            row.Add(labelEl);

            bindingRow.button = new Button();
            bindingRow.button.AddToClassList("settings-bind-btn");
            row.Add(bindingRow.button);

            var spacer = new VisualElement();
            spacer.style.flexGrow = 1f;
            row.Add(spacer);

            // Cancels a capture on this row first so its button does not stay on "Press a key...".
            // The same action is added to resets, so "Reset to Defaults" restores every binding.
            System.Action resetBind = () =>
            {
                if (capturing == bindingRow) EndCapture();
                ApplyBind(bindingRow, bindingRow.defaultBind);
            };
            var resetButton = new Button(resetBind);
            resetButton.text = "Reset";
            resetButton.AddToClassList("settings-reset-btn");
            row.Add(resetButton);

            RefreshButton(bindingRow);
            bindingRow.button.clicked += () => StartCapture(bindingRow);
            scroll.Add(row);
            resets.Add(resetBind);
        }

        // Ignored while any row is capturing or in the frame a capture ended. The start frame is
        // recorded so the poll skips the click that began the capture.
        void StartCapture(BindingRow bindingRow)
        {
            if (capturing != null || Time.frameCount == captureEndFrame) return;
            capturing = bindingRow;
            captureStartFrame = Time.frameCount;
            RefreshButton(bindingRow);
        }

        // Each key string is the dictionary key under which a non-default bind is saved in
        // keyboardControls.
        AddBindingRow("moveForwardButton", "Move Forward", () => input.moveForwardButton, b => input.moveForwardButton = b, defaults.moveForwardButton);
        AddBindingRow("moveBackwardButton", "Move Backward", () => input.moveBackwardButton, b => input.moveBackwardButton = b, defaults.moveBackwardButton);
        AddBindingRow("moveLeftButton", "Move Left", () => input.moveLeftButton, b => input.moveLeftButton = b, defaults.moveLeftButton);
        AddBindingRow("moveRightButton", "Move Right", () => input.moveRightButton, b => input.moveRightButton = b, defaults.moveRightButton);
        AddBindingRow("jump", "Jump", () => input.jump, b => input.jump = b, defaults.jump);
        AddBindingRow("crouch", "Crouch", () => input.crouch, b => input.crouch = b, defaults.crouch);
        AddBindingRow("primary", "Primary Action", () => input.primary, b => input.primary = b, defaults.primary);
        AddBindingRow("secondary", "Secondary Action", () => input.secondary, b => input.secondary = b, defaults.secondary);
        AddBindingRow("modifier", "Modifier", () => input.modifier, b => input.modifier = b, defaults.modifier);
        AddBindingRow("togglePipeVision", "Map", () => input.togglePipeVision, b => input.togglePipeVision = b, defaults.togglePipeVision);
        AddBindingRow("placePortableWorkshop", "Portable Workshop", () => input.placePortableWorkshop, b => input.placePortableWorkshop = b, defaults.placePortableWorkshop);

        // Runs about every scheduler tick and does nothing unless a capture is active.
        scroll.schedule.Execute(() =>
        {
            if (capturing == null) return;

            // hiding the panel or leaving the tab ends the capture
            if (!panel.ClassListContains("visible") || !content.ClassListContains("active"))
            {
                EndCapture();
                return;
            }

            // Skips the frame the capture began, then waits until TryCaptureBind reports a bind.
            if (Time.frameCount == captureStartFrame || !PiperMain.p.input.TryCaptureBind(out var newBind)) return;

            // The row is saved before EndCapture clears capturing, because ApplyBind still needs
            // it.
            var bindingRow = capturing;
            EndCapture();
            // Escape cancels the capture instead of becoming the bind
            if (newBind.type == PiperInputType.KeyboardButton
                && newBind.keyboardButtonCode == KeyCode.Escape) return;

            ApplyBind(bindingRow, newBind);
        }).Every(1);
    }

    /// <summary>
    /// All rows go in one scroll view, so the bindings scroll together with the toggle and sliders.
    /// The resets list is passed to BuildBindings, so the reset bar also covers every binding.
    /// </summary>
    static void BuildControls(VisualElement content, VisualElement panel)
    {
        var settings = PiperMain.p.settings;
        var defaults = new Settings();
        var resets = new System.Collections.Generic.List<System.Action>();

        var captionScroll = new ScrollView(ScrollViewMode.Vertical);
        captionScroll.AddToClassList("settings-preview-scroll");
        captionScroll.AddToClassList("settings-bindings-scroll");
        content.Add(captionScroll);

        var crouchToggleToggle = new Toggle { value = settings.crouchToggleMode };
        captionScroll.Add(MakeToggleRow("Crouch Toggle Mode", crouchToggleToggle, defaults.crouchToggleMode));
        resets.Add(() => crouchToggleToggle.value = defaults.crouchToggleMode);
        crouchToggleToggle.RegisterValueChangedCallback(evt =>
        {
            PiperMain.p.settings.crouchToggleMode = evt.newValue;
            PiperMain.p.game?.playerObject?.ApplySettings(PiperMain.p.settings);
            PiperMain.p.settings.save();
        });

        // The value is shown rounded to a whole number, so 12.6 displays as "13".
        resets.Add(AddSliderRow(captionScroll, "Move Speed", 5f, 25f, settings.moveSpeed, defaults.moveSpeed,
            v => Mathf.RoundToInt(v).ToString(),
            v =>
            {
                PiperMain.p.settings.moveSpeed = v;
                PiperMain.p.game?.playerObject?.ApplySettings(PiperMain.p.settings);
                PiperMain.p.settings.save();
            }));

        // "F1" shows one decimal, so 2.34 displays as "2.3".
        resets.Add(AddSliderRow(captionScroll, "Mouse Sensitivity", 0.5f, 5f, settings.mouseSensitivity, defaults.mouseSensitivity,
            v => v.ToString("F1"),
            v =>
            {
                PiperMain.p.settings.mouseSensitivity = v;
                PiperMain.p.game?.playerObject?.ApplySettings(PiperMain.p.settings);
                PiperMain.p.settings.save();
            }));

        BuildBindings(content, captionScroll, panel, resets);

        AddResetBar(content, resets);
    }

    /// <summary>
    /// Builds a labeled slider with a value label and a Reset button, and returns an action that
    /// sets the default value. On change, the label is updated before onChange runs.
    /// </summary>
    static System.Action AddSliderRow(VisualElement content, string labelText, float min, float max, float value, float defaultValue,
        System.Func<float, string> format, System.Action<float> onChange, bool liveValue = false)
    {
        var row = new VisualElement();
        row.AddToClassList("settings-row");

        var label = new Label(labelText);
        label.AddToClassList("settings-row-label");
        row.Add(label);

        var slider = new Slider { lowValue = min, highValue = max, value = value };
        row.Add(slider);

        var valueLbl = new Label(format(value));
        valueLbl.AddToClassList("settings-row-value");
        row.Add(valueLbl);

        if (liveValue)
        {
            valueLbl.AddToClassList("settings-row-value--wide");
            // Refreshes the label from the current slider value every 500 ms even when the slider
            // does not change. This keeps labels that depend on outside state current.
            valueLbl.schedule.Execute(() => valueLbl.text = format(slider.value)).Every(500);
        }

        slider.RegisterValueChangedCallback(evt =>
        {
            valueLbl.text = format(evt.newValue);
            onChange(evt.newValue);
        });

        var resetButton = new Button(() => slider.value = defaultValue);
        resetButton.text = "Reset";
        resetButton.AddToClassList("settings-reset-btn");
        row.Add(resetButton);

        content.Add(row);

        return () => slider.value = defaultValue;
    }

    /// <summary>
    /// Builds one button per option, kept index-aligned with options, and marks the matching one
    /// "selected" using the type's default equality.
    /// </summary>
    static System.Action AddChoiceRow<T>(VisualElement content, string labelText, T[] options, System.Func<T, string> name,
        T value, T defaultValue, System.Action<T> onChange)
    {
        var row = new VisualElement();
        row.AddToClassList("settings-row");

        var label = new Label(labelText);
        label.AddToClassList("settings-row-label");
        row.Add(label);

        var group = new VisualElement();
        group.AddToClassList("settings-choice-group");
        row.Add(group);

        var buttons = new Button[options.Length];
        for (int i = 0; i < options.Length; i++)
        {
            var option = options[i];
            // option is copied to a loop-local, so each button's closure holds its own option.
            buttons[i] = new Button(() => Select(option, true)) { text = name(option) };
            buttons[i].AddToClassList("settings-choice");
            group.Add(buttons[i]);
        }

        void Select(T selected, bool notify)
        {
            for (int i = 0; i < options.Length; i++)
                buttons[i].EnableInClassList("selected", System.Collections.Generic.EqualityComparer<T>.Default.Equals(options[i], selected));
            if (notify) onChange(selected);
        }

        // The initial selection uses notify false, so building the row does not call onChange or
        // save.
        Select(value, false);

        // Unlike the slider and toggle rows, this reset and the returned action call onChange even
        // when the default is already selected.
        var resetButton = new Button(() => Select(defaultValue, true));
        resetButton.text = "Reset";
        resetButton.AddToClassList("settings-reset-btn");
        row.Add(resetButton);

        content.Add(row);

        return () => Select(defaultValue, true);
    }

    /// <summary>
    /// The button runs the resets in the order they were added, which follows the order of the rows
    /// on the tab.
    /// </summary>
    static void AddResetBar(VisualElement content, System.Collections.Generic.List<System.Action> resets)
    {
        var bar = new VisualElement();
        bar.AddToClassList("settings-action-bar");

        var resetBtn = new Button(() => { foreach (var reset in resets) reset(); });
        resetBtn.text = "Reset to Defaults";
        resetBtn.AddToClassList("settings-reset-all-btn");
        bar.Add(resetBtn);

        content.Add(bar);
    }
}
