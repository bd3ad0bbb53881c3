// The player's scene table, profile and settings: ProfileScene, SelfieScene, SettingsScene (with its tracker panels), OffersScene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public partial class SceneTable
    {
        /// <summary>A password row: the input and its "errMsgText" (found by name by the change-password panels).</summary>
        static GameObject PasswordRow(string name, Transform parent, string labelKey)
        {
            var row = SceneBuilder.Create(name, parent);
            Label(row.transform, labelKey);
            Add<InputField>("input", row.transform);
            Add<Text>("errMsgText", row.transform);
            return row;
        }

        /// <summary>A language cell template: a tick, the language's name, and its button wired to the panel's handler.</summary>
        static SettingLanguageToggleCell LanguageCell(Transform parent, UnityEngine.Events.UnityAction<CustomButton> onClick)
        {
            var cell = Add<SettingLanguageToggleCell>("LanguageCell", parent);
            var button = Add<CustomButton>("button", cell.transform);
            cell.languageText = Add<Text>("languageText", button.transform);
            button.onClick.AddListener(() => onClick(button));
            cell.gameObject.SetActive(false);
            return cell;
        }

        /// <summary>A tracker row of the settings: logo, name, excerpt, "connected", tick.</summary>
        static SettingTrackerCell SettingTracker(GameObject row)
        {
            var cell = row.GetComponent<SettingTrackerCell>();
            cell.imageLoader = Add<ImageLoader>("logo", row.transform);
            cell.title = Add<Text>("title", row.transform);
            cell.description = Add<Text>("description", row.transform);
            cell.contentText = Add<Text>("contentText", row.transform);
            cell.tickImg = Add<Image>("tick", row.transform);
            cell.untickImg = Add<Image>("untick", row.transform);
            return cell;
        }

        /// <summary>The success panel the code shows when a change is saved.</summary>
        static DoneSuccessPanel SuccessPanel(Transform parent)
        {
            var panel = Add<DoneSuccessPanel>("SuccessPanel", parent);
            Label(panel.transform, "success");
            panel.gameObject.SetActive(false);
            return panel;
        }

        [Scene]
        void ProfileScene()
        {
            var (manager, root) = MenuFrame<ProfileSceneManager>("ProfileSceneManager");
            manager.menuBtn = ((BaseMenuSceneManager)manager).menuBtn;
            manager.backButton = manager.backBtn = Button<CustomButton>("backButton", manager.transform, "back", manager.backClicked);
            manager.closeBtn = Button<CustomButton>("closeButton", root, "close", manager.closeWebView);
            manager.closeBtn.gameObject.SetActive(false);
            manager.subPanelParent = SceneBuilder.Create("subPanels", manager.transform, typeof(RawImage));
            manager.successPanel = SuccessPanel(manager.transform);

            // 0: the avatar, the name and the menu of the profile
            var index = Add<ProfileIndexPanelController>("ProfileIndexPanel", manager.transform);
            index.profilePicImageLoader = Add<ImageLoader>("profilePic", index.transform);
            Button<Button>("selfieButton", index.transform, "changePhoto", index.didClickSelfieButton);
            Button<CustomButton>("personalInformationButton", index.transform, "personalInformation", index.didClickProfileButton);
            var language = Button<CustomButton>("languageButton", index.transform, "language", manager.panelWillChangeToLanguagePanel);
            language.onClick.AddListener(() => index.didClickSettingButton(2));
            Button<CustomButton>("changePasswordButton", index.transform, "changePassword", () => index.didClickSettingButton(0));
            Button<CustomButton>("activityTrackingButton", index.transform, "activityTrackingSetup", () => index.didClickSettingButton(1));
            Button<CustomButton>("termsButton", index.transform, "termsOfService", () => index.didClickSettingButton(5));
            Button<CustomButton>("privacyButton", index.transform, "privacyPolicy", () => index.didClickSettingButton(6));
            index.leaderboardButton = Add<ToggleButton>("leaderboardToggle", index.transform);
            Label(index.leaderboardButton.transform, "leaderboardParticipation");
            index.leaderboardButton.toggleBtn = Add<Button>("toggleBtn", index.leaderboardButton.transform);
            index.leaderboardButton.toggleBtn.onClick.AddListener(() => index.updateLeaderboardStatus(index.leaderboardButton));

            // the sub-panels (active, slid in and out by the code): personal information, language, change password
            var info = Add<ProfileInformationPanelController>("ProfileInformationPanel", manager.transform);
            info.scrollRect = Add<ScrollRect>("scrollRect", info.transform);
            var form = SceneBuilder.Create("content", info.scrollRect.transform).transform;
            info.scrollRect.content = (RectTransform)form;
            info.emailText = Add<Text>("emailText", form);
            info.lastNameField = FormInput<RegisterInputFieldController>("lastName", form, "lastName");
            info.firstNameField = FormInput<RegisterInputFieldController>("firstName", form, "firstName");
            var birthday = Add<RegisterDOBUIController>("birthday", form);
            birthday.fieldName = "birthday";
            Label(birthday.transform, "birthday");
            info.birthdayField = birthday;
            var gender = Add<RegisterOptionsFieldController>("gender", form);
            gender.fieldName = "gender";
            gender.isRequired = true;
            Label(gender.transform, "gender");
            gender.selectionPopup = Add<RegisterSelectorUIController>("options", gender.transform);
            foreach (var (value, key) in new[] { ("m", "male"), ("f", "female") })
            {
                var item = SceneBuilder.Create(key, gender.selectionPopup.transform, typeof(Button), typeof(RegisterOptionsItemController)).GetComponent<RegisterOptionsItemController>();
                item.value = value;
                item.displayKey = key;
                item.text = Label(item.transform, key);
            }
            var phone = FormInput<RegisterPhoneUIController>("phone", form, "phone");
            phone.countryCode = SceneBuilder.Create("countryCode", phone.transform, typeof(Dropdown), typeof(MobileCountryCodeList)).GetComponent<Dropdown>();
            info.phoneField = phone;
            info.heightField = FormRange("height", form, "height", SystemConfigValue.MinHeight, SystemConfigValue.MaxHeight);
            info.heightUnitText = Add<Text>("heightUnitText", info.heightField.transform);
            info.weightField = FormRange("weight", form, "weight", SystemConfigValue.MinWeight, SystemConfigValue.MaxWeight);
            info.weightUnitText = Add<Text>("weightUnitText", info.weightField.transform);
            info.waistField = FormRange("waist", form, "waist", SystemConfigValue.MinWaistCircumference, SystemConfigValue.MaxWaistCircumference);
            info.waistUnitText = Add<Text>("waistUnitText", info.waistField.transform);
            info.saveButton = manager.saveBtn = Button<CustomButton>("saveButton", manager.transform, "save", info.didClickSaveButton);

            var languages = Add<ProfileLanguagePanelController>("ProfileLanguagePanel", manager.transform);
            languages.languageContainer = (RectTransform)SceneBuilder.Create("languageContainer", languages.transform).transform;
            languages.template = LanguageCell(languages.transform, languages.didClickLangButton);

            var password = Add<ProfileChangePasswordPanelController>("ProfileChangePasswordPanel", manager.transform);
            password.currentPassword = PasswordRow("currentPassword", password.transform, "currentPassword");
            password.newPassword = PasswordRow("newPassword", password.transform, "newPassword");
            password.confirmNewPassword = PasswordRow("confirmNewPassword", password.transform, "confirmNewPassword");
            password.changeButton = Button<CustomButton>("changeButton", password.transform, "changePassword", password.didClickSaveButton);
            password.successPanel = SuccessPanel(password.transform);

            manager.panelControllers = new List<BasePanelController> { index };
            manager.profileInfoPanels = new List<BasePanelController> { info };
            manager.languagePanels = new List<BasePanelController> { languages };
            manager.changePwPanels = new List<BasePanelController> { password };
        }

        [Scene]
        void SelfieScene()
        {
            var canvas = Canvas();
            var manager = Add<SelfieSceneManager>("SelfieSceneManager", canvas);
            manager.backButton = Button<Button>("backButton", manager.transform, "back", manager.backClicked);

            var preview = Add<CameraPreviewPanelController>("CameraPreviewPanel", manager.transform);
            Button<CustomButton>("takePhotoButton", preview.transform, "takePhoto", preview.takePhoto);
            Button<CustomButton>("albumButton", preview.transform, "chooseFromAlbum", preview.pickPhotoFromAlbum);

            var submit = Add<SubmitProfilePicPanelController>("SubmitProfilePicPanel", manager.transform);
            submit.submitButton = Button<CustomButton>("submitButton", submit.transform, "submit", submit.submit);

            manager.panelControllers = new List<BasePanelController> { preview, submit };
        }

        [Scene]
        void SettingsScene()
        {
            var canvas = Canvas();
            var manager = Add<SettingsSceneManager>("SettingsSceneManager", canvas);
            manager.backButton = manager.backBtn = Button<CustomButton>("backButton", manager.transform, "back", manager.backClicked);
            manager.closeBtn = Button<CustomButton>("closeButton", manager.transform, "close", manager.closeWebView);

            // 0: the settings menu; a row's button passes itself, the panel reads the row's name
            var list = Add<SettingListPanelController>("SettingListPanel", manager.transform);
            list.settingContentObjs = new List<GameObject>();
            foreach (var (row, key) in new[] { ("Language", "language"), ("UnitOfMeasure", "unitOfMeasure"), ("Tracker", "connectToFinessTracker"), ("AboutMyDNA", "aboutMyDNA"),
                ("ChangeNickname", "changeNickname"), ("ChangePassword", "changePassword"), ("ShowTutorial", "showTutorial"), ("LogOut", "logout") })
            {
                var obj = SceneBuilder.Create(row, list.transform);
                var button = Button<CustomButton>("button", obj.transform, key, null);
                button.onClick.AddListener(() => list.didClickSettingButton(button));
                list.settingContentObjs.Add(obj);
            }
            list.selectedLang = Add<Text>("selectedLang", list.settingContentObjs[0].transform);

            var languages = Add<SettingLanguagePanelController>("SettingLanguagePanel", manager.transform);
            languages.languageContainer = (RectTransform)SceneBuilder.Create("languageContainer", languages.transform).transform;
            languages.template = LanguageCell(languages.transform, languages.didClickSettingButton);

            var units = Add<SettingUnitMeasurePanelController>("SettingUnitMeasurePanel", manager.transform);
            units.settingContentObjs = new List<GameObject>();
            units.weightCells = new List<SettingToggleCell>();
            units.heightCells = new List<SettingToggleCell>();
            foreach (var (cellName, key, weight) in new[] { ("kilogram", "kilogram", true), ("pound", "pound", true), ("centimeter", "centimeter", false), ("inch", "inch", false) })
            {
                var cell = Add<SettingToggleCell>(cellName, units.transform);
                Button<CustomButton>("button", cell.transform, key, weight ? () => units.didClickWeightUnit(cell) : () => units.didClickHeightUnit(cell));
                (weight ? units.weightCells : units.heightCells).Add(cell);
                units.settingContentObjs.Add(cell.gameObject);
            }

            // the trackers: 1 the source (Google Fit and the connected Validic trackers), 2 manage the Validic trackers
            var trackers = Add<SettingFitnessTrackerPanelController>("SettingFitnessTrackerPanel", manager.transform);
            trackers.loadingPanel = SceneBuilder.Create("loadingPanel", trackers.transform);
            trackers.trackerContainer = (RectTransform)SceneBuilder.Create("trackerContainer", trackers.transform).transform;
            trackers.defaultCell = SettingTracker(SceneBuilder.Create("defaultCell", trackers.trackerContainer, typeof(SettingTrackerCell), typeof(CustomButton)));
            trackers.defaultCell.GetComponent<CustomButton>().onClick.AddListener(trackers.didClickDefaultTracker);
            trackers.trakerPrefab = SceneBuilder.Prefab("SettingTrackerPrefab", typeof(SettingTrackerCell), typeof(CustomButton));
            SettingTracker(trackers.trakerPrefab);
            Button<CustomButton>("manageButton", trackers.transform, "manageDevices", trackers.didClickManageDevice);

            var manage = Add<SettingFitnessManageTrackerPanel>("SettingFitnessManageTrackerPanel", manager.transform);
            manage.loadingPanel = SceneBuilder.Create("loadingPanel", manage.transform);
            manage.trackerContainer = (RectTransform)SceneBuilder.Create("trackerContainer", manage.transform).transform;
            manage.trakerPrefab = trackers.trakerPrefab;

            var about = Add<SettingAboutPanelController>("SettingAboutPanel", manager.transform);
            about.settingContentObjs = new List<GameObject>();
            foreach (var (row, key) in new[] { ("Phone", "phoneSupport"), ("Email", "emailSupport"), ("TermsAndConditions", "termsOfService"),
                ("PrivacyPolicy", "privacyPolicy"), ("FAQ", "faq"), ("VisitWebsite", "visitWebsite") })
            {
                var obj = SceneBuilder.Create(row, about.transform);
                var button = Button<CustomButton>("button", obj.transform, key, null);
                button.onClick.AddListener(() => about.didClickSettingButton(button));
                about.settingContentObjs.Add(obj);
            }

            var nickname = Add<SettingChangeNicknamePanelController>("SettingChangeNicknamePanel", manager.transform);
            nickname.newNameInputField = Add<InputField>("newNameInput", nickname.transform);
            nickname.savebtn = Button<CustomButton>("saveButton", nickname.transform, "save", nickname.didClickSaveButton);
            nickname.successPanel = SuccessPanel(nickname.transform);

            var password = Add<SettingChangePwPanelController>("SettingChangePwPanel", manager.transform);
            password.currentPassword = PasswordRow("currentPassword", password.transform, "currentPassword");
            password.newPassword = PasswordRow("newPassword", password.transform, "newPassword");
            password.confirmNewPassword = PasswordRow("confirmNewPassword", password.transform, "confirmNewPassword");
            password.savebtn = Button<CustomButton>("saveButton", password.transform, "save", password.didClickSaveButton);
            password.successPanel = SuccessPanel(password.transform);

            manager.panelControllers = new List<BasePanelController> { list };
            manager.languagePanels = new List<BasePanelController> { languages };
            manager.unitOfMeasurePanels = new List<BasePanelController> { units };
            manager.fitnessTrackerPanels = new List<BasePanelController> { trackers, manage };
            manager.aboutAppPanels = new List<BasePanelController> { about };
            manager.changeNicknamePanels = new List<BasePanelController> { nickname };
            manager.changePasswordPanels = new List<BasePanelController> { password };
            manager.webView = Add<UniWebView>("webView", manager.transform);
        }

        [Scene]
        void OffersScene()
        {
            var canvas = Canvas();
            var manager = Add<OffersSceneManager>("OffersSceneManager", canvas);
            manager.backButton = Button<Button>("backButton", manager.transform, "back", manager.backClicked);
            manager.menuBtn = Button<CustomButton>("menuButton", manager.transform, "menu", manager.didClickMenuButton);

            var list = Add<OffersListPanel>("OffersListPanel", manager.transform);
            var offer = Add<OffersItem>("offer1", list.transform);
            offer.titleKey = "offer1Title";
            offer.shortSaleKey = "offer1ShortSale";
            Button<CustomButton>("button", offer.transform, "details", () => manager.showPanel(1));

            var content = Add<OfferContentPanel>("OfferContentPanel", manager.transform);
            Label(content.transform, "offer1Title").name = "title";
            Label(content.transform, "offer1Description").name = "description";
            content.redeemCode = Label(content.transform, "offer1RedeemCode");
            content.redeemCode.name = "redeemCode";
            Button<CustomButton>("websiteButton", content.transform, "visitWebsite", () => content.openURL("offer1Website"));

            manager.panelControllers = new List<BasePanelController> { list, content };
        }
    }
}
