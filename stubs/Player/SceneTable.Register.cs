// The player's scene table, registration: RegisterScene as the finished scene holds it — the
// account form, consent, questionnaire, three self-assessment pages and the thank-you page, with
// the field widgets each page holds and the date-of-birth wheels.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public partial class SceneTable
    {
        [Scene]
        void RegisterScene()
        {
            var canvas = Canvas();
            var manager = Add<RegisterSceneManager>("RegisterSceneManager", canvas);
            manager.backButton = Button<Button>("backButton", manager.transform, "back", manager.backClicked);

            // 0: the account form
            var register = Add<RegisterPanelController>("RegisterPanel", manager.transform);
            register.scrollRect = RegScroll(register.transform, out var form);
            FormInput<RegisterNameController>("lastName", form, "registerLastName");
            FormInput<RegisterNameController>("firstName", form, "registerFirstName");
            var account = FormInput<RegisterEmailFieldController>("account", form, "registerEmail");
            FormInput<RegisterConfirmInputFieldController>("confirmEmail", form, "registerConfirmEmail").referenceInputField = account.inputField;
            var email = Add<RegisterCopyField>("email", form);
            email.fieldName = "email";
            email.referencesField = account;
            FormInput<RegisterInputFieldController>("pwd", form, "registerPassword").minLength = 8;
            var phone = FormInput<ProPhoneNumberUIController>("phone", form, "registerPhone");
            phone.countryCode = SceneBuilder.Create("countryCode", phone.transform, typeof(Dropdown), typeof(MobileCountryCodeList)).GetComponent<Dropdown>();
            phone.scrollRect = register.scrollRect;
            register.dob = Add<RegisterDOBUIController>("birthday", form);
            register.dob.fieldName = "birthday";
            register.dob.isRequired = true;
            register.dob.checkUnder18 = true;
            Label(register.dob.transform, "registerDOB");
            register.dob.displayLabel = Add<Text>("displayLabel", register.dob.transform);
            Button<Button>("selectButton", register.dob.transform, "select", register.dob.showDatePicker);
            register.dob.datepicker = DatePicker(canvas);
            RegOptions("gender", form, "registerGender", false, false, ("m", "male"), ("f", "female"));
            var kit = FormInput<ProRegesterBarcodeUIController>("kit", form, "registerKit");
            kit.barcode1 = kit.inputField;
            kit.barcode2 = Add<InputField>("input2", kit.transform);
            kit.barcode3 = Add<InputField>("input3", kit.transform);
            kit.scrollRect = register.scrollRect;
            var source = Add<RegisterHiddenField>("source", form);
            source.fieldName = "source";
            source.value = "app";
            Button<Button>("termsButton", form, "termsOfService", manager.TermsOfUseClicked);
            Button<Button>("privacyButton", form, "privacyPolicy", manager.privacyPolicyClicked);
            register.nextButton = Button<CustomButton>("nextButton", register.transform, "next", register.onNextButtonClicked);

            // 1: consent
            var consent = Add<CustomerConsentPanelController>("CustomerConsentPanel", manager.transform);
            consent.title = RegText("title", consent.transform, "consentTitle");
            consent.term = RegText("term", consent.transform, "consentTerms");
            consent.agreeToggle = Add<Toggle>("agreeToggle", consent.transform);
            Label(consent.agreeToggle.transform, "agreeTerms");
            consent.errorMessageText = Add<Text>("errorMessageText", consent.transform);
            Button<Button>("privacyButton", consent.transform, "privacyPolicy", consent.privacyPolicyClicked);
            consent.nextButton = Button<CustomButton>("nextButton", consent.transform, "next", consent.submitForm);

            // 2: questionnaire
            var questionnaire = Add<HealthQuestionnairePanelController>("HealthQuestionnairePanel", manager.transform);
            questionnaire.scrollRect = RegScroll(questionnaire.transform, out var questions);
            Label(questions, "questionnaireIntro");
            questionnaire.nextButton = Button<CustomButton>("nextButton", questionnaire.transform, "next", questionnaire.didClickNextButton);

            // 3-5: self-assessment
            var one = Add<RegisterSelfAssesmentPanelOne>("SelfAssesmentPanelOne", manager.transform);
            one.scrollRect = RegScroll(one.transform, out var body);
            FormRange("height", body, "registerHeight", SystemConfigValue.MinHeight, SystemConfigValue.MaxHeight);
            FormRange("weight", body, "registerWeight", SystemConfigValue.MinWeight, SystemConfigValue.MaxWeight);
            FormRange("waistCircumference", body, "registerWaist", SystemConfigValue.MinWaistCircumference, SystemConfigValue.MaxWaistCircumference);
            RegOptions("ethnicity", body, "registerEthnicity", false, true, ("1", "ethnicityAsian"), ("2", "ethnicityCaucasian"), ("3", "ethnicityOther"));
            one.nextButton = Button<CustomButton>("nextButton", one.transform, "next", one.onNextButtonClicked);

            var two = Add<RegisterSelfAssesmentPanelTwo>("SelfAssesmentPanelTwo", manager.transform);
            two.scrollRect = RegScroll(two.transform, out body);
            RegOptions("exercise", body, "registerExercise", false, true, ("0", "sedentary"), ("1", "lightlyActive"), ("2", "active"), ("3", "veryActive"));
            var vegetables = FormRange("selfAssessment.vegetables", body, "registerVegetables", SystemConfigValue.NONE, SystemConfigValue.NONE);
            vegetables.max = 20;
            two.stepOnePanel = register;
            two.stepTwoPanel = one;
            two.nextButton = Button<CustomButton>("nextButton", two.transform, "next", two.onNextButtonClicked);

            var three = Add<RegisterSelfAssesmentPanelThree>("SelfAssesmentPanelThree", manager.transform);
            three.scrollRect = RegScroll(three.transform, out body);
            RegOptions("selfAssessment.stress", body, "registerStress", false, true, ("1", "stressLow"), ("2", "stressMedium"), ("3", "stressHigh"));
            var conditions = RegOptions("selfAssessment.healthConditions", body, "registerHealthConditions", true, false,
                ("none", "conditionNone"), ("diabetes", "conditionDiabetes"), ("hypertension", "conditionHypertension"), ("cholesterol", "conditionCholesterol"));
            var exclusive = conditions.GetComponent<RegisterHealthConditionSelectorController>();
            var items = conditions.selectionPopup.GetComponentsInChildren<RegisterOptionsItemController>();
            exclusive.fieldController = conditions;
            exclusive.noneItem = items[0];
            exclusive.nonNoneItems = new List<RegisterOptionsItemController>(items[1..]);
            three.errMsgText = Add<Text>("errMsgText", three.transform);
            three.stepOnePanel = register;
            three.stepTwoPanel = one;
            three.stepThreePanel = two;
            three.nextButton = Button<CustomButton>("nextButton", three.transform, "next", three.onNextButtonClicked);

            // 6: thank you
            var thanks = Add<ThankyouPanelController>("ThankyouPanel", manager.transform);
            Label(thanks.transform, "thankYouTitle");
            thanks.nameLabel = Add<Text>("nameLabel", thanks.transform);
            thanks.emailLabel = Add<Text>("emailLabel", thanks.transform);
            thanks.barcodeLabel = Add<Text>("barcodeLabel", thanks.transform);
            Button<Button>("emailButton", thanks.transform, "contactSupport", thanks.emailButtonClicked);
            Button<Button>("continueButton", thanks.transform, "continue", thanks.gotoTrackingScene);

            manager.panelControllers = new List<BasePanelController> { register, consent, questionnaire, one, two, three, thanks };
        }

        /// <summary>A page's scroll view; the page's fields go in its content.</summary>
        static ScrollRect RegScroll(Transform page, out Transform content)
        {
            var scroll = Add<ScrollRect>("scroll", page);
            scroll.content = (RectTransform)SceneBuilder.Create("content", scroll.transform).transform;
            content = scroll.content;
            return scroll;
        }

        static Text RegText(string name, Transform parent, string key)
        {
            var text = SceneBuilder.Create(name, parent, typeof(Text), typeof(LocalizeText)).GetComponent<Text>();
            text.GetComponent<LocalizeText>().key = key;
            return text;
        }

        /// <summary>An options field: its items (value, display key) are listed in the selector it holds.</summary>
        static RegisterOptionsFieldController RegOptions(string fieldName, Transform parent, string labelKey, bool multiple, bool numeric, params (string value, string key)[] options)
        {
            // "None" and the other health conditions exclude each other
            var parts = multiple ? new[] { typeof(RegisterOptionsFieldController), typeof(RegisterHealthConditionSelectorController) } : new[] { typeof(RegisterOptionsFieldController) };
            var field = SceneBuilder.Create(fieldName, parent, parts).GetComponent<RegisterOptionsFieldController>();
            field.fieldName = fieldName;
            field.isRequired = true;
            field.canMultiple = multiple;
            Label(field.transform, labelKey);
            field.selectionPopup = Add<RegisterSelectorUIController>("options", field.transform);
            foreach (var (value, key) in options)
            {
                var item = Add<RegisterOptionsItemController>(key, field.selectionPopup.transform);
                item.value = value;
                item.displayKey = key;
                item.isValueNumeric = numeric;
                item.text = Label(item.transform, key);
            }
            return field;
        }

        /// <summary>The date-of-birth pop-up: day, month and year wheels (the years made by YearGameObjectCreator), Done and Cancel.</summary>
        static DateSelectorUIController DatePicker(Transform canvas)
        {
            var picker = Add<DateSelectorUIController>("datePicker", canvas);
            picker.daySelector = Wheel("daySelector", picker.transform, 1, 31);
            picker.monthSelector = Wheel("monthSelector", picker.transform, 1, 12);
            picker.yearSelector = Wheel("yearSelector", picker.transform, 0, -1, typeof(YearGameObjectCreator));
            var years = picker.yearSelector.GetComponent<YearGameObjectCreator>();
            years.container = picker.yearSelector.GetComponent<ScrollRect>().content;
            SceneBuilder.Create("spacer", years.container);
            years.template = Add<Text>("template", picker.yearSelector.transform).gameObject;
            years.template.SetActive(false);
            Button<Button>("doneButton", picker.transform, "done", picker.selectOptions);
            Button<Button>("cancelButton", picker.transform, "cancel", picker.hide);
            picker.gameObject.SetActive(false);
            return picker;
        }

        /// <summary>A snapping wheel whose content stacks the items first..last (none when last &lt; first).</summary>
        static SnapItemToSelection Wheel(string name, Transform parent, int first, int last, params Type[] more)
        {
            var parts = new List<Type> { typeof(ScrollRect), typeof(SnapItemToSelection) };
            parts.AddRange(more);
            var wheel = SceneBuilder.Create(name, parent, parts.ToArray());
            var content = Add<VerticalLayoutGroup>("content", wheel.transform).GetComponent<RectTransform>();
            wheel.GetComponent<ScrollRect>().content = content;
            for (int i = first; i <= last; i++) Add<Text>(i.ToString(), content).text = i.ToString();
            return wheel.GetComponent<SnapItemToSelection>();
        }
    }
}
