// The player's scene table: for each scene name that the code loads, what the finished scene holds —
// its scene manager and panel objects in order, the labelled buttons wired in the Inspector, and the
// prefabs that the code instantiates. Fields left unassigned here are filled as Unity's loader would.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>Marks a method of the table that builds the scene of its name (one partial file per group of scenes).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    class SceneAttribute : Attribute { }

    public partial class SceneTable : ISceneTable
    {
        MethodInfo Scene(string sceneName)
        {
            var m = GetType().GetMethod(sceneName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return m != null && m.IsDefined(typeof(SceneAttribute), false) ? m : null;
        }

        public bool Has(string sceneName) => Scene(sceneName) != null;
        public void Build(string sceneName) => Scene(sceneName).Invoke(this, null);

        // ---- the plainest building blocks ----

        static Transform Canvas() => SceneBuilder.Create("Canvas", null, typeof(Canvas), typeof(CanvasScaler)).transform;

        static T Add<T>(string name, Transform parent) where T : Component
            => SceneBuilder.Create(name, parent, typeof(T)).GetComponent<T>();

        /// <summary>A button with a localized label, its click wired to a handler as the Inspector wires it.</summary>
        static T Button<T>(string name, Transform parent, string labelKey, UnityAction onClick) where T : Button
        {
            var button = Add<T>(name, parent);
            Label(button.transform, labelKey);
            if (onClick != null) button.onClick.AddListener(onClick);
            return button;
        }

        static Text Label(Transform parent, string key)
        {
            var text = SceneBuilder.Create("Text", parent, typeof(Text), typeof(LocalizeText)).GetComponent<Text>();
            text.GetComponent<LocalizeText>().key = key;
            return text;
        }

        /// <summary>A labelled form field of the app's Register* kind holding an input.</summary>
        static T FormInput<T>(string name, Transform parent, string labelKey, bool required = true) where T : RegisterInputFieldController
        {
            var field = Add<T>(name, parent);
            field.fieldName = name;
            field.isRequired = required;
            Label(field.transform, labelKey);
            field.inputField = Add<InputField>("input", field.transform);
            return field;
        }

        static RegisterInputRangeController FormRange(string name, Transform parent, string labelKey, SystemConfigValue min, SystemConfigValue max)
        {
            var field = FormInput<RegisterInputRangeController>(name, parent, labelKey);
            field.valueOverridingMin = min;
            field.valueOverridingMax = max;
            return field;
        }

        /// <summary>The app's number pad with its keys wired as the Inspector wires them.</summary>
        static CustomNumberPad NumberPad(Transform parent)
        {
            var pad = Add<CustomNumberPad>("NumberPad", parent);
            for (int d = 0; d <= 9; d++)
            {
                int digit = d;
                var key = Add<Button>("key" + d, pad.transform);
                Txt("Text", key.transform).text = d.ToString();
                key.onClick.AddListener(() => pad.numberPressed(digit));
            }
            var dot = Add<Button>("keyDot", pad.transform);
            Txt("Text", dot.transform).text = ".";
            dot.onClick.AddListener(pad.dotPressed);
            Button<Button>("keyBack", pad.transform, "delete", pad.backSpacePressed);
            Button<Button>("keyOk", pad.transform, "confirm", pad.okPressed);
            return pad;
        }

        /// <summary>A side-menu scene's frame: the canvas, its manager, the root container with the menu button, and the button that hides the menu.</summary>
        static (T manager, Transform root) MenuFrame<T>(string name) where T : BaseMenuSceneManager
        {
            var canvas = Canvas();
            Sized(canvas, 1080, 1920);
            var manager = Add<T>(name, canvas);
            var root = Obj("rootContainer", manager.transform);
            manager.rootContainer = (RectTransform)root;
            manager.menuBtn = Button<CustomButton>("menuButton", root, "menu", manager.didClickMenuButton);
            manager.hideMenuButton = Button<Button>("hideMenuButton", manager.transform, "close", manager.hideMenu);
            return (manager, root);
        }

        // ---- scenes ----

        [Scene]
        void LaunchScene()
        {
            // the app's localization manager (kept across scenes) with the languages its Inspector lists
            Add<LocalizationManager>("LocalizationManager", null).supportingLanguage = new List<AppLanguage> { AppLanguage.English, AppLanguage.TraditionalChinese, AppLanguage.SimplifiedChinese };
            var canvas = Canvas();
            var manager = Add<LaunchSceneManager>("LaunchSceneManager", canvas);
            manager.debugCanvasPrefab = DebugCanvasPrefab();

            // the language pop-up: its labels are the languages' own names (the strings load only after this screen)
            var language = Add<LaunchSceneLanguageSelectController>("LanguageSelect", canvas);
            Button TextButton(string name, Transform parent, string label, UnityAction onClick)
            {
                var button = Add<Button>(name, parent);
                Add<Text>("Text", button.transform).text = label;
                button.onClick.AddListener(onClick);
                return button;
            }
            language.buttonText = TextButton("languageButton", language.transform, "", language.showPopup).GetComponentInChildren<Text>();
            language.selectedColor = LaunchSceneManager.BackgroundColor;
            language.langPopupPage = SceneBuilder.Create("langPopupPage", language.transform);
            language.langButtons = new[]
            {
                TextButton("englishButton", language.langPopupPage.transform, "English", () => language.changeLanguage(0)),
                TextButton("traditionalChineseButton", language.langPopupPage.transform, "繁體中文", () => language.changeLanguage(1)),
                TextButton("simplifiedChineseButton", language.langPopupPage.transform, "简体中文", () => language.changeLanguage(2)),
            };
            TextButton("dismissButton", language.langPopupPage.transform, "×", language.dismiss);
        }

        [Scene]
        void LoginScene()
        {
            var canvas = Canvas();
            var manager = Add<LoginSceneManager>("LoginSceneManager", canvas);

            var activate = Add<ActivatePanelController>("ActivatePanel", manager.transform);
            Button<Button>("registerButton", activate.transform, "register", activate.toRegisterScene);
            Button<Button>("signInButton", activate.transform, "signIn", activate.toLoginPanel);

            var login = Add<LoginPanelController>("LoginPanel", manager.transform);
            login.signinButton = Button<CustomButton>("signinButton", login.transform, "signIn", login.didClickSignInButton);
            login.forgetPwdButton = Button<CustomButton>("forgetPwdButton", login.transform, "forgotPassword", login.toForgotPwdPannel);

            var forgot = Add<ForgotPwdPanelController>("ForgotPwdPanel", manager.transform);
            forgot.resetPwdButton = Button<CustomButton>("resetPwdButton", forgot.transform, "resetPassword", forgot.didClickResetPwdButton);

            var sent = Add<EmailSentPanelController>("EmailSentPanel", manager.transform);
            sent.titleText = Label(sent.transform, "emailSent");
            sent.titleText.name = "titleText";
            sent.text1 = Label(sent.transform, "resetPasswordEmailSent");
            sent.text1.name = "text1";
            Button<Button>("backToHomeButton", sent.transform, "backToHome", sent.didClickBackToHomeButton);

            manager.backButton = Button<Button>("backButton", manager.transform, "back", manager.backClicked);
            manager.panelControllers = new List<BasePanelController> { activate, login, forgot, sent };
            manager.emailSentPanelController = sent;
        }
    }
}
