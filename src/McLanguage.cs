/*
 * Turns the Revit session language into language codes, culture names and localized UI strings.
 * Localized text is one '¦'-separated string: slot 0 is the fallback and slots 1 to 15 hold one
 * language each. Get, UPar_Value and GetResl pick the slot for the current language. Get reads the
 * language live from McDocument.ActiveUIControlledApplication. GetButton and
 * GetEnvironmentResource read McConstant.RevitLanguage instead, so inInitializer must run at
 * startup before those two are used. GetButton and GetEnvironmentButton then split the chosen text
 * over at most two lines.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace Quavevia.Revit.DB
{
    public class McLanguage
    {
        /// <summary>
        /// Holds default(LanguageType), the member whose numeric value is zero, until inInitializer
        /// copies the application language into it; no other method in this class reads it.
        /// </summary>
        public static LanguageType ActiveLanguage = default;

        /// <summary>
        /// Maps an enum member name such as "German" to its code ("DEU") through the LanguageType
        /// overload. A null or unknown name makes Enum.Parse throw; the exception is swallowed and
        /// "" comes back. Enum.Parse also accepts numeric strings, so "1" resolves to whichever
        /// member has that value.
        /// </summary>
        private string LanguageCode(string language)
        {
            try
            {
                return LanguageCode((LanguageType)Enum.Parse(typeof(LanguageType), language));
            }
            catch { }
            return "";
        }
        /// <summary>
        /// Returns a three-letter code for each of the sixteen members tested here, each tested
        /// once. Unknown shares "ENU" with English_USA, and any other value, such as an integer
        /// cast that names no member, falls through to "".
        /// </summary>
        internal static string LanguageCode(LanguageType lt)
        {
            if (lt == LanguageType.Russian)
            {
                return "RUS";
            }
            else if (lt == LanguageType.English_USA)
            {
                return "ENU";
            }
            else if (lt == LanguageType.Unknown)
            {
                return "ENU";
            }
            else if (lt == LanguageType.German)
            {
                return "DEU";
            }
            else if (lt == LanguageType.French)
            {
                return "FRA";
            }
            else if (lt == LanguageType.Czech)
            {
                return "CSY";
            }
            else if (lt == LanguageType.Polish)
            {
                return "PLK";
            }
            else if (lt == LanguageType.Hungarian)
            {
                return "HUN";
            }
            else if (lt == LanguageType.Dutch)
            {
                return "HLD";
            }
            else if (lt == LanguageType.Italian)
            {
                return "ITA";
            }
            else if (lt == LanguageType.Spanish)
            {
                return "ESP";
            }
            else if (lt == LanguageType.Japanese)
            {
                return "JPN";
            }
            else if (lt == LanguageType.Korean)
            {
                return "KOR";
            }
            else if (lt == LanguageType.Brazilian_Portuguese)
            {
                return "PTB";
            }
            else if (lt == LanguageType.Chinese_Simplified)
            {
                return "CHS";
            }
            else if (lt == LanguageType.Chinese_Traditional)
            {
                return "CHT";
            }
            return "";
        }
        public static string RevitCultureName(LanguageType lang)
        {
            // Enum.IsDefined rejects integer casts that name no member, e.g. (LanguageType)99,
            // before the switch. Defined members that are not listed below still reach the default
            // branch and throw the same ArgumentException.
            if (!Enum.IsDefined(typeof(LanguageType), lang))
            {
                throw new ArgumentException("lang");
            }

            switch (lang)
            {
                case LanguageType.Unknown://-1:
                    // Unknown yields an empty name rather than throwing, so callers have to handle
                    // "" themselves.
                    return "";

                case LanguageType.English_USA://0:
                    return "en-US";

                case LanguageType.German://1:
                    return "de-DE";

                case LanguageType.Spanish://2:
                    return "es-ES";

                case LanguageType.French://3:
                    return "fr-FR";

                case LanguageType.Italian://4:
                    return "it-IT";

                case LanguageType.Dutch://5:
                    return "nl-BE";

                case LanguageType.Chinese_Simplified://6:
                    return "zh-CHS";

                case LanguageType.Chinese_Traditional://7:
                    return "zh-CHT";

                case LanguageType.Japanese://8:
                    return "ja-JP";

                case LanguageType.Korean://9:
                    return "ko-KR";

                case LanguageType.Russian://10:
                    return "ru-RU";

                case LanguageType.Czech://11:
                    return "cs-CZ";

                case LanguageType.Polish://12:
                    return "pl-PL";

                case LanguageType.Hungarian://13:
                    return "hu-HU";

                case LanguageType.Brazilian_Portuguese://14:
                    return "pt-BR";

                default:
                    throw new ArgumentException("lang");
            }
        }
        /// <summary>
        /// Uses the same language-to-culture table as RevitCultureName but returns a CultureInfo,
        /// with the same ArgumentException for values that are undefined or not listed.
        /// </summary>
        internal static CultureInfo RevitCultureInfo(LanguageType lang)
        {
            if (!Enum.IsDefined(typeof(LanguageType), lang))
            {
                throw new ArgumentException("lang");
            }

            string culture;
            switch (lang)
            {
                case LanguageType.Unknown://-1:
                    culture = "";
                    break;

                case LanguageType.English_USA://0:
                    culture = "en-US";
                    break;

                case LanguageType.German://1:
                    culture = "de-DE";
                    break;

                case LanguageType.Spanish://2:
                    culture = "es-ES";
                    break;

                case LanguageType.French://3:
                    culture = "fr-FR";
                    break;

                case LanguageType.Italian://4:
                    culture = "it-IT";
                    break;

                case LanguageType.Dutch://5:
                    culture = "nl-BE";
                    break;

                case LanguageType.Chinese_Simplified://6:
                    culture = "zh-CHS";
                    break;

                case LanguageType.Chinese_Traditional://7:
                    culture = "zh-CHT";
                    break;

                case LanguageType.Japanese://8:
                    culture = "ja-JP";
                    break;

                case LanguageType.Korean://9:
                    culture = "ko-KR";
                    break;

                case LanguageType.Russian://10:
                    culture = "ru-RU";
                    break;

                case LanguageType.Czech://11:
                    culture = "cs-CZ";
                    break;

                case LanguageType.Polish://12:
                    culture = "pl-PL";
                    break;

                case LanguageType.Hungarian://13:
                    culture = "hu-HU";
                    break;

                case LanguageType.Brazilian_Portuguese://14:
                    culture = "pt-BR";
                    break;

                default:
                    throw new ArgumentException("lang");
            }

            // new CultureInfo("") gives the invariant culture, so Unknown produces culture-neutral
            // formatting instead of an error.
            return new CultureInfo(culture);
        }
        public static List<LanguageType> GetRevitLanguages()
        {
            // Fixed list of 13 languages, Russian first; Hungarian, Dutch and Unknown are not in
            // it, although Get has slots for Hungarian and Dutch.
            return new List<LanguageType>() { LanguageType.Russian, LanguageType.English_USA, LanguageType.German, LanguageType.French, LanguageType.Czech, LanguageType.Polish, LanguageType.Italian, LanguageType.Spanish, LanguageType.Japanese, LanguageType.Korean, LanguageType.Brazilian_Portuguese, LanguageType.Chinese_Simplified, LanguageType.Chinese_Traditional };
        }
        public static IEnumerable<McLanguageItem> GetMcLanguageItems()
        {
            List<McLanguageItem> mcLanguageItems = new List<McLanguageItem>();
            // Select is deferred, so each enumeration of the result builds fresh McLanguageItem
            // objects from a new call to GetRevitLanguages.
            return GetRevitLanguages().Select(x => new McLanguageItem(x));
        }
        /// <summary>
        /// Run once at add-in startup with the controlled application. It stores the session
        /// language in McConstant.RevitLanguage, which UPar_Value reads and through it GetButton
        /// and GetEnvironmentResource, and also in ActiveLanguage.
        /// </summary>
        public static void inInitializer(UIControlledApplication app)
        {
            McConstant.RevitLanguage = app.ControlledApplication.Language;
            ActiveLanguage = app.ControlledApplication.Language;
        }
        /// <summary>
        /// Maps a "Group.Key" string to a ResL* resource and localizes it through Get. Checks run
        /// top to bottom with exact, case-sensitive comparison, and the first match returns. Some
        /// keys read a different group than their prefix suggests: "App.Обновление" and "App.Дата"
        /// use ResLShared, and "McUP.None" shares ResLShared.None with "Shared.None".
        /// </summary>
        public static string GetResl(string resl)
        {
            if (resl == "App.Licensing") { return Get(ResLApp.Licensing); }
            if (resl == "App.View_and_Save_Your_License_Information") { return Get (ResLApp.Просмотр_и_сохранение_сведений_о_лицензии); }
            if (resl == "App.Activate_a_trial_license") { return Get (ResLApp.Activate_a_trial_license); }
            if (resl == "App.contact_your_Quavevia") { return Get (ResLApp.contact_your_Quavevia); }
            if (resl == "App.email") { return Get (ResLApp.email); }
            if (resl == "App.product_id") { return Get (ResLApp.product_id); }
            if (resl == "App.Activation") { return Get (ResLApp.Activation); }
            if (resl == "App.Company") { return Get (ResLApp.Company); }
            if (resl == "App.days") { return Get (ResLApp.days); }
            if (resl == "App.years") { return Get (ResLApp.years); }
            if (resl == "App.Free_trial") { return Get (ResLApp.Free_trial); }
            if (resl == "App.Generate_a_License_File") { return Get (ResLApp.Generate_a_License_File); }
            if (resl == "App.Invalid") { return Get (ResLApp.Invalid); }
            if (resl == "App.Manage_License") { return Get (ResLApp.Manage_License ); }
            if (resl == "App.Product_Key") { return Get (ResLApp.Product_Key); }
            if (resl == "App.Save_the_License_File") { return Get (ResLApp.Save_the_License_File); }
            if (resl == "App.Trial_Expired") { return Get (ResLApp.Trial_Expired); }
            if (resl == "App.Trial_Version_Expiration_Date_Warnings") { return Get (ResLApp.Trial_Version_Expiration_Date_Warnings); }
            if (resl == "App.Try_Quavevia_free_for_days") { return Get (ResLApp.Try_Quavevia_free_for_days); }
            if (resl == "App.Username") { return Get (ResLApp.Username); }
            if (resl == "App.User_account") { return Get (ResLApp.User_account); }
            if (resl == "App.Lic_data") { return Get (ResLApp.Lic_data); }
            if (resl == "App.Lic_time") { return Get (ResLApp.Lic_time); }
            if (resl == "App.Lic_view") { return Get (ResLApp.Lic_view); }
            if (resl == "App.Lic_commer") { return Get (ResLApp.Lic_commer); }
            if (resl == "App.Change_license_type") { return Get (ResLApp.Change_license_type ); }
            if (resl == "App.Do_you_have_a_different_license_type_that_you_would_like_to_use") { return Get (ResLApp.Do_you_have_a_different_license_type_that_you_would_like_to_use); }
            if (resl == "App.Change") { return Get (ResLApp.Change); }
            if (resl == "App.About_Losing_Your_Connection_to_the_License_Server") { return Get (ResLApp.About_Losing_Your_Connection_to_the_License_Server); }
            if (resl == "App.Требуется_обновление") { return Get (ResLApp.Требуется_обновление); }
            if (resl == "App.Осталось_дней") { return Get (ResLApp.Осталось_дней); }
            if (resl == "App.Обновление") { return Get(ResLShared.Обновление); }
            if (resl == "App.Whats_New") { return Get(ResLApp.Whats_New); }
            if (resl == "App.Сведения_о_новых_функциях_в_последней_версии") { return Get(ResLApp.Сведения_о_новых_функциях_в_последней_версии); }
            if (resl == "App.Сведения_об_обновлении") { return Get(ResLApp.Сведения_об_обновлении); }
            if (resl == "App.Устранение_неполадок") { return Get(ResLApp.Устранение_неполадок); }
            if (resl == "App.Сбор_информации_для_устранения_неполадок") { return Get(ResLApp.Сбор_информации_для_устранения_неполадок); }
            if (resl == "App.Ваше_следующее_решение") { return Get(ResLApp.Ваше_следующее_решение); }
            if (resl == "App.Все_продукты_you_Company") { return Get(ResLApp.Все_продукты_you_Company); }
            if (resl == "App.Все_продукты_Quavevia") { return Get(ResLApp.Все_продукты_Quavevia); }
            if (resl == "App.Все_продукты_Daltatia") { return Get(ResLApp.Все_продукты_Revitools); }
            if (resl == "App.вопросы_и_ответы") { return Get(ResLApp.вопросы_и_ответы); }
            if (resl == "App.Ознакомьтесь_с_вопросами_и_ответами") { return Get(ResLApp.Ознакомьтесь_с_вопросами_и_ответами); }
            if (resl == "Buttons.Help") {  return Get(ResLApp.Справка); }
            if (resl == "App.Справка") { return Get(ResLApp.Справка); }
            if (resl == "App.Задайте_вопрос_сообществу") { return Get(ResLApp.Задайте_вопрос_сообществу); }
            if (resl == "App.Задайте_вопрос_сообществу_Company0") { return Get(ResLApp.Задайте_вопрос_сообществу_Company0); }
            if (resl == "App.Задать_вопрос") { return Get(ResLApp.Задать_вопрос); }
            if (resl == "App.Добро_пожаловать_в_службу_поддержки") { return Get(ResLApp.Добро_пожаловать_в_службу_поддержки); }
            if (resl == "App.Добро_пожаловать_в_службу_поддержки_Company0") { return Get(ResLApp.Добро_пожаловать_в_службу_поддержки_Company0); }
            if (resl == "App.Company1_XX0_documentation") { return Get(ResLApp.Company1_XX0_documentation); }
            if (resl == "App.Quavevia_XX_documentation") { return Get(ResLApp.Quavevia_XX_documentation); }
            if (resl == "App.Daltatia_XX_documentation") { return Get(ResLApp.Revitools_XX_documentation); }
            if (resl == "App.Company_Plugins_Add_ons_and_Extensions") { return Get(ResLApp.Company_Plugins_Add_ons_and_Extensions); }
            if (resl == "App.contact_your_Company") { return Get(ResLApp.contact_your_Company); }
            if (resl == "App.Submit_License_File") { return Get(ResLApp.Submit_License_File); }
            if (resl == "App.Version") { return Get(ResLApp.Version); }
            if (resl == "App.FirstName") { return Get(ResLApp.FirstName); }
            if (resl == "App.LastName") { return Get(ResLApp.LastName); }
            if (resl == "App.Опишите_проблему") { return Get(ResLApp.Опишите_проблему); }
            if (resl == "App.Зарегистрировать_ошибку_если") { return Get(ResLApp.Зарегистрировать_ошибку_если); }
            if (resl == "App.Вы_можете_описать_шаги") { return Get(ResLApp.Вы_можете_описать_шаги); }
            if (resl == "App.Рекомендации_по_быстрому_и_эффективному_устранению_ошибок") { return Get(ResLApp.Рекомендации_по_быстрому_и_эффективному_устранению_ошибок); }
            if (resl == "App.Команда_часто_сможет_исследовать_проблемы") { return Get(ResLApp.Команда_часто_сможет_исследовать_проблемы); }
            if (resl == "App.Если_нет_возможности_воспроизвести_проблему") { return Get(ResLApp.Если_нет_возможности_воспроизвести_проблему); }
            if (resl == "App.Insert_log_file") { return Get(ResLApp.Insert_log_file); }
            if (resl == "App.Программисты_делают_все_возможное_для_устранения_ошибок") { return Get(ResLApp.Программисты_делают_все_возможное_для_устранения_ошибок); }
            if (resl == "App.День_когда_никто_не_сообщает_об_ошибках_в_вашей_программе") { return Get(ResLApp.День_когда_никто_не_сообщает_об_ошибках_в_вашей_программе); }
            if (resl == "Base.Essential_Skills_Videos") { return Get(ResLApp.Обучающие_видеоролики); }
            if (resl == "Base.Basic_Info") { return Get(ResLApp.Основные_сведения); }
            if (resl == "Base.Общая_информация") { return Get(ResLApp.Общая_информация); }
            if (resl == "App.Информация_о_разработчике") { return Get(ResLApp.Информация_о_разработчике); }
            if (resl == "App.Дата_изменения") { return Get(ResLApp.Дата_изменения); }
            if (resl == "App.Дата") { return Get(ResLShared.Дата); }
            if (resl == "App.Информация_о_версии") { return Get(ResLApp.Информация_о_версии); }
            if (resl == "App.Веб_сайт") { return Get(ResLApp.Веб_сайт); }
            if (resl == "App.Поддержка_клиентов") { return Get(ResLApp.Поддержка_клиентов); }
            if (resl == "App.Рецензии_клиентов") { return Get(ResLApp.Рецензии_клиентов); }
            if (resl == "Buttons.Create") { return Get(ResLButtons.Create); }
            if (resl == "Buttons.Cancel") { return Get (ResLButtons.Cancel); }
            if (resl == "Buttons.Save") { return Get (ResLButtons.Save); }
            if (resl == "Buttons.Properties") { return Get (ResLButtons.Properties); }
            if (resl == "Buttons.Rename") { return Get (ResLButtons.Rename); }
            if (resl == "Buttons.Ok") { return Get (ResLButtons.Ok); }
            if (resl == "Buttons.Help") { return Get (ResLButtons.Help); }
            if (resl == "McFilters.Filters") { return Get (ResLFilters.Filters); }
            if (resl == "UI.Default") { return Get (ResLUI.Default); }
            if (resl == "Selections.Select") { return Get (ResLSelections.Select); }
            if (resl == "Selections.Select_Elements") { return Get (ResLSelections.Select_Elements); }
            if (resl == "Selections.Select_Multiple_Elements") { return Get (ResLSelections.Select_Multiple_Elements); }
            if (resl == "Selections.Select_Elements_Using_a_Filter") { return Get (ResLSelections.Select_Elements_Using_a_Filter); }
            if (resl == "Shared.Description") { return Get (ResLShared.Description); }
            if (resl == "McElements.Type") { return Get (ResLElements.Type); }
            if (resl == "McElements.Category") { return Get (ResLElements.Category); }
            if (resl == "McElements.Family") { return Get (ResLElements.Family); }
            if (resl == "McElements.Model") { return Get (ResLElements.Model); }
            if (resl == "Buttons.Apply") { return Get(ResLButtons.Apply); }
            if (resl == "McUP.None") { return Get(ResLShared.None); }
            if (resl == "Shared.None") { return Get(ResLShared.None); }
            if (resl == "Shared.Already_name_use") { return Get(ResLShared.Already_name_use); }
            
            // A key with no match, including null, is returned as given; e.g. "Foo.Bar" comes back
            // as "Foo.Bar", so the caller shows the raw key.
            return resl;
        }
        /// <summary>
        /// Picks one slot of a '¦'-separated resource for the running session's language, read
        /// again on every call. Slot indexes: Russian 1, English_USA 2, German 3, French 4, Czech
        /// 5, Polish 6, Hungarian 7, Dutch 8, Italian 9, Spanish 10, Japanese 11, Korean 12,
        /// Brazilian_Portuguese 13, Chinese_Simplified 14, Chinese_Traditional 15. A null line
        /// throws NullReferenceException from Split, because that call sits outside the try block.
        /// </summary>
        public static string Get(string line)
        {
            // Requires McDocument.ActiveUIControlledApplication to be set; unlike UPar_Value, this
            // does not use McConstant.RevitLanguage.
            LanguageType language = McDocument.ActiveUIControlledApplication.ControlledApplication.Language;
            List<string> splitres = line.Split('¦').ToList();
            string res = "";
            // A resource with fewer slots than the language needs throws
            // ArgumentOutOfRangeException from the list indexer. The exception is swallowed, so
            // res stays "" and the fallback below applies.
            try
            {
                if (language == LanguageType.Russian)
                {
                    res = splitres[1];
                }else if (language == LanguageType.English_USA)
                {
                    res = splitres[2];
                }else if (language == LanguageType.German)
                {
                    res = splitres[3];
                }else if (language == LanguageType.French)
                {
                    res = splitres[4];
                }else if (language == LanguageType.Czech)
                {
                    res = splitres[5];
                }else if (language == LanguageType.Polish)
                {
                    res = splitres[6]; ;
                }else if (language == LanguageType.Hungarian)
                {
                    res = splitres[7];
                }else if (language == LanguageType.Dutch)
                {
                    res = splitres[8];
                }
                else if (language == LanguageType.Italian)
                {
                    res = splitres[9];
                }
                else if (language == LanguageType.Spanish)
                {
                    res = splitres[10];
                }
                else if (language == LanguageType.Japanese)
                {
                    res = splitres[11];
                }
                else if (language == LanguageType.Korean)
                {
                    res = splitres[12];
                }
                else if (language == LanguageType.Brazilian_Portuguese)
                {
                    res = splitres[13];
                }
                else if (language == LanguageType.Chinese_Simplified)
                {
                    res = splitres[14];
                }
                else if (language == LanguageType.Chinese_Traditional)
                {
                    res = splitres[15];
                }
            }
            catch { }

            // Slot 0 is returned when the language has no slot (Unknown, or a string that is too
            // short), when the slot is empty, or when it contains "!!!". Example: "A¦B¦C" gives
            // "A" under German because there is no index 3, and gives "B" under Russian. An empty
            // line splits into one empty slot, so "" is returned.
            if (res == "" || res.Contains("!!!")) { return splitres[0]; }

            return res;
        }
        /// <summary>
        /// Localizes a resource with UPar_Value and lays it out on at most two lines. A '♦' marks
        /// an explicit line break. Without one, two words break between them, three words break
        /// after the first or the second, and four words break in the middle. A single word, or
        /// five or more words, stays on one line. Words are split on single spaces, so a doubled
        /// space counts as an empty word.
        /// </summary>
        internal static string GetButton(string resource)
        {
            LanguageType language = McConstant.RevitLanguage;
            string chek = UPar_Value(resource);
            List<string> splitres = chek.Split(new[] { " " }, StringSplitOptions.None).ToList();
            // The split happens before '♦' is replaced, so a '♦' inside a word adds no word.
            // Example: "Load♦Family" counts as one word and becomes "Load", a line break and
            // "Family" through the else branch.
            if (splitres.Count == 2 & !chek.Contains("♦"))
            {
                chek = splitres[0] + Environment.NewLine + splitres[1];
            }else
            {
                chek = chek.Replace("♦", Environment.NewLine);
            }

            // Only text without '♦' whose word count is not two gets here.
            if (!chek.Contains(Environment.NewLine))
            {
                if (splitres.Count == 3)
                {
                    // s1 is the combined length of the first two words and s2 that of the last
                    // two; the break goes after the first word only when s1 is larger. Example:
                    // "Select All Elements" gives s1 = 9 ("SelectAll") and s2 = 11
                    // ("AllElements"), so the result is "Select All", a line break, then
                    // "Elements".
                    int s1 = (splitres[0] + splitres[1]).Count();
                    int s2 = (splitres[1] + splitres[2]).Count();
                    if (s1 > s2)
                    {
                        return splitres[0] + Environment.NewLine + splitres[1] + " " + splitres[2];
                    }
                    else
                    {
                        return splitres[0] + " " + splitres[1] + Environment.NewLine + splitres[2];
                    }
                }else if (splitres.Count == 4)
                {
                    return splitres[0] + " " + splitres[1] + Environment.NewLine + splitres[2] + " " + splitres[3];
                }
            }
            // One word, or five or more words without '♦', come back unchanged.
            return chek;
        }
        /// <summary>
        /// Same slot selection and slot-0 fallback as Get, but the language comes from
        /// McConstant.RevitLanguage. That value is only as current as the last inInitializer call.
        /// </summary>
        private static string UPar_Value(string line)
        {
            LanguageType language = McConstant.RevitLanguage;
            List<string> splitres = line.Split('¦').ToList();
            string res = "";
            try
            {
                if (language == LanguageType.Russian)
                {
                    res = splitres[1];
                }
                else if (language == LanguageType.English_USA)
                {
                    res = splitres[2];
                }
                else if (language == LanguageType.German)
                {
                    res = splitres[3];
                }
                else if (language == LanguageType.French)
                {
                    res = splitres[4];
                }
                else if (language == LanguageType.Czech)
                {
                    res = splitres[5];
                }
                else if (language == LanguageType.Polish)
                {
                    res = splitres[6]; ;
                }
                else if (language == LanguageType.Hungarian)
                {
                    res = splitres[7];
                }
                else if (language == LanguageType.Dutch)
                {
                    res = splitres[8];
                }
                else if (language == LanguageType.Italian)
                {
                    res = splitres[9];
                }
                else if (language == LanguageType.Spanish)
                {
                    res = splitres[10];
                }
                else if (language == LanguageType.Japanese)
                {
                    res = splitres[11];
                }
                else if (language == LanguageType.Korean)
                {
                    res = splitres[12];
                }
                else if (language == LanguageType.Brazilian_Portuguese)
                {
                    res = splitres[13];
                }
                else if (language == LanguageType.Chinese_Simplified)
                {
                    res = splitres[14];
                }
                else if (language == LanguageType.Chinese_Traditional)
                {
                    res = splitres[15];
                }
            }
            catch { }

            // Empty slots, slots containing "!!!" and languages without a slot all fall back to
            // slot 0.
            if (res == "" || res.Contains("!!!")) { return splitres[0]; }

            return res;
        }
        /// <summary>
        /// Rebalances text that may already contain line breaks onto at most two lines. Existing
        /// Environment.NewLine breaks become spaces only for counting words; res keeps them, so
        /// text that already has a break and three or more words is returned as it was. Any
        /// exception, including one from a null argument, is swallowed and res is returned as it
        /// stands.
        /// </summary>
        public static string GetEnvironmentButton(string res)
        {
            try
            {
                List<string> temps = res.Replace(Environment.NewLine, " ").Split(new[] { " " }, StringSplitOptions.None).ToList();
                if (temps.Count == 1)
                {
                    return res;
                }
                else if (temps.Count == 2)
                {
                    // After this join res contains a break, so the block below is skipped and the
                    // two-line text is returned.
                    res = temps[0] + Environment.NewLine + temps[1];
                }
                if (!res.Contains(Environment.NewLine))
                {
                    if (temps.Count == 3)
                    {
                        // Same three-word rule as GetButton: the break goes after the first word
                        // only when the first two words together are longer than the last two.
                        int s1 = (temps[0] + temps[1]).Count();
                        int s2 = (temps[1] + temps[2]).Count();
                        if (s1 > s2)
                        {
                            return temps[0] + Environment.NewLine + temps[1] + " " + temps[2];
                        }
                        else
                        {
                            return temps[0] + " " + temps[1] + Environment.NewLine + temps[2];
                        }
                    }
                    else if (temps.Count == 4)
                    {
                        return temps[0] + " " + temps[1] + Environment.NewLine + temps[2] + " " + temps[3]; ;
                    }
                    else
                    {
                        // For five or more words, every space position is recorded in order and
                        // the break goes at the middle one. Each pass turns the first remaining
                        // '⇒' into '⇔' so the next IndexOf finds the following space. Indexes stay
                        // valid because each replacement keeps the string's length.
                        List<int> indexx = new List<int>();
                        string stemp = res.Replace(" ", "⇒");

                        while (stemp.Contains("⇒"))
                        {
                            indexx.Add(stemp.IndexOf("⇒"));
                            var charArr = stemp.ToArray();

                            charArr[stemp.IndexOf("⇒")] = '⇔';
                            stemp = new string(charArr);
                        }

                        // Integer division picks the middle space, or the later of the two middle
                        // spaces when the count is even. Example: "a b c d e f" has spaces at 1,
                        // 3, 5, 7 and 9; 5 / 2 = 2 selects index 5, giving "a b c", a line break,
                        // then "d e f".
                        int resIndex = indexx.Count / 2;
                        resIndex = indexx[resIndex];

                        var charRes = res.ToArray();
                        charRes[resIndex] = '⇒';

                        // The chosen space is replaced in a copy of res, and the replacement
                        // becomes Environment.NewLine; every other space stays.
                        return (new string(charRes).Replace("⇒", Environment.NewLine));
                    }
                }
            }
            catch { }
            return res;
        }
        /// <summary>
        /// Localizes through UPar_Value, and so uses McConstant.RevitLanguage, then applies
        /// GetEnvironmentButton's two-line layout. Unlike GetButton, this path does not treat '♦'
        /// as a break marker.
        /// </summary>
        public static string GetEnvironmentResource(string resource)
        {
            LanguageType language = McConstant.RevitLanguage;
            return GetEnvironmentButton(UPar_Value(resource));
        }
    }

}
