namespace Quavevia.Revit.DB {
    using System;
    
    
    /// <summary>
    ///   Класс ресурсов со строгим типом для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResLApp {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResLApp() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Quavevia.Revit.DB.ResLApp", typeof(ResLApp).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгим типом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string About_Losing_Your_Connection_to_the_License_Server {
            get {
                return ResourceManager.GetString("About_Losing_Your_Connection_to_the_License_Server", resourceCulture);
            }
        }
        
        internal static string Activate_a_trial_license {
            get {
                return ResourceManager.GetString("Activate_a_trial_license", resourceCulture);
            }
        }
        
        internal static string Activation {
            get {
                return ResourceManager.GetString("Activation", resourceCulture);
            }
        }
        
        internal static string Change {
            get {
                return ResourceManager.GetString("Change", resourceCulture);
            }
        }
        
        internal static string Change_license_type {
            get {
                return ResourceManager.GetString("Change_license_type", resourceCulture);
            }
        }
        
        internal static string Company {
            get {
                return ResourceManager.GetString("Company", resourceCulture);
            }
        }
        
        internal static string Company_Plugins_Add_ons_and_Extensions {
            get {
                return ResourceManager.GetString("Company_Plugins_Add_ons_and_Extensions", resourceCulture);
            }
        }
        
        internal static string Company1_XX0_documentation {
            get {
                return ResourceManager.GetString("Company1_XX0_documentation", resourceCulture);
            }
        }
        
        internal static string contact_your_Company {
            get {
                return ResourceManager.GetString("contact_your_Company", resourceCulture);
            }
        }
        
        internal static string contact_your_Quavevia {
            get {
                return ResourceManager.GetString("contact_your_Quavevia", resourceCulture);
            }
        }
        
        internal static string days {
            get {
                return ResourceManager.GetString("days", resourceCulture);
            }
        }
        
        internal static string Do_you_have_a_different_license_type_that_you_would_like_to_use {
            get {
                return ResourceManager.GetString("Do_you_have_a_different_license_type_that_you_would_like_to_use", resourceCulture);
            }
        }

        internal static string DOWNLOAD_FREE_TRIAL {
            get {
                return ResourceManager.GetString("DOWNLOAD_FREE_TRIAL", resourceCulture);
            }
        }
        
        internal static string email {
            get {
                return ResourceManager.GetString("email", resourceCulture);
            }
        }
        
        internal static string File_not_saved {
            get {
                return ResourceManager.GetString("File_not_saved", resourceCulture);
            }
        }
        
        internal static string FirstName {
            get {
                return ResourceManager.GetString("FirstName", resourceCulture);
            }
        }
        
        internal static string Free_trial {
            get {
                return ResourceManager.GetString("Free_trial", resourceCulture);
            }
        }
        
        internal static string Generate_a_License_File {
            get {
                return ResourceManager.GetString("Generate_a_License_File", resourceCulture);
            }
        }
        
        internal static string If_you_change_the_type_now_you_wont_lose_your_work {
            get {
                return ResourceManager.GetString("If_you_change_the_type_now_you_wont_lose_your_work", resourceCulture);
            }
        }
        
        internal static string Insert_log_file {
            get {
                return ResourceManager.GetString("Insert_log_file", resourceCulture);
            }
        }
        
        internal static string Invalid {
            get {
                return ResourceManager.GetString("Invalid", resourceCulture);
            }
        }
        
        internal static string LastName {
            get {
                return ResourceManager.GetString("LastName", resourceCulture);
            }
        }
        
        internal static string Lic_commer {
            get {
                return ResourceManager.GetString("Lic_commer", resourceCulture);
            }
        }
        
        internal static string Lic_data {
            get {
                return ResourceManager.GetString("Lic_data", resourceCulture);
            }
        }
        
        internal static string Lic_model {
            get {
                return ResourceManager.GetString("Lic_model", resourceCulture);
            }
        }
        
        internal static string Lic_serialnumber {
            get {
                return ResourceManager.GetString("Lic_serialnumber", resourceCulture);
            }
        }
        
        internal static string Lic_time {
            get {
                return ResourceManager.GetString("Lic_time", resourceCulture);
            }
        }
        
        internal static string Lic_type {
            get {
                return ResourceManager.GetString("Lic_type", resourceCulture);
            }
        }
        
        internal static string Lic_view {
            get {
                return ResourceManager.GetString("Lic_view", resourceCulture);
            }
        }
        
        internal static string Licensing {
            get {
                return ResourceManager.GetString("Licensing", resourceCulture);
            }
        }
        
        internal static string Manage_License {
            get {
                return ResourceManager.GetString("Manage_License", resourceCulture);
            }
        }
        
        internal static string Quavevia_XX_documentation {
            get {
                return ResourceManager.GetString("Quavevia_XX_documentation", resourceCulture);
            }
        }
        
        internal static string product_id {
            get {
                return ResourceManager.GetString("product_id", resourceCulture);
            }
        }
        
        internal static string Product_Key {
            get {
                return ResourceManager.GetString("Product_Key", resourceCulture);
            }
        }
        
        internal static string Restart_Revit {
            get {
                return ResourceManager.GetString("Restart_Revit", resourceCulture);
            }
        }
        
        internal static string Restart_the_product_to_complete_the_selection {
            get {
                return ResourceManager.GetString("Restart_the_product_to_complete_the_selection", resourceCulture);
            }
        }
        
        internal static string Revitools_XX_documentation {
            get {
                return ResourceManager.GetString("Revitools_XX_documentation", resourceCulture);
            }
        }
        
        internal static string Save_the_License_File {
            get {
                return ResourceManager.GetString("Save_the_License_File", resourceCulture);
            }
        }
        
        internal static string Submit_License_File {
            get {
                return ResourceManager.GetString("Submit_License_File", resourceCulture);
            }
        }
        
        internal static string Term {
            get {
                return ResourceManager.GetString("Term", resourceCulture);
            }
        }
        
        internal static string To_Activate_Borrow_Renew_or_Switch_a_License {
            get {
                return ResourceManager.GetString("To_Activate_Borrow_Renew_or_Switch_a_License", resourceCulture);
            }
        }
        
        internal static string Trial_Expired {
            get {
                return ResourceManager.GetString("Trial_Expired", resourceCulture);
            }
        }

        internal static string TRIAL_HELP {
            get {
                return ResourceManager.GetString("TRIAL_HELP", resourceCulture);
            }
        }
        
        internal static string Trial_Version_Expiration_Date_Warnings {
            get {
                return ResourceManager.GetString("Trial_Version_Expiration_Date_Warnings", resourceCulture);
            }
        }
        
        internal static string Try_Quavevia_free_for_days {
            get {
                return ResourceManager.GetString("Try_Quavevia_free_for_days", resourceCulture);
            }
        }
        
        internal static string User_account {
            get {
                return ResourceManager.GetString("User_account", resourceCulture);
            }
        }
        
        internal static string Username {
            get {
                return ResourceManager.GetString("Username", resourceCulture);
            }
        }
        
        internal static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        
        internal static string Whats_New {
            get {
                return ResourceManager.GetString("Whats_New", resourceCulture);
            }
        }
        
        internal static string year {
            get {
                return ResourceManager.GetString("year", resourceCulture);
            }
        }
        
        internal static string years {
            get {
                return ResourceManager.GetString("years", resourceCulture);
            }
        }
        
        internal static string You {
            get {
                return ResourceManager.GetString("You", resourceCulture);
            }
        }
        
        internal static string Ваше_следующее_решение {
            get {
                return ResourceManager.GetString("Ваше_следующее_решение", resourceCulture);
            }
        }
        
        internal static string Веб_сайт {
            get {
                return ResourceManager.GetString("Веб_сайт", resourceCulture);
            }
        }
        
        internal static string вопросы_и_ответы {
            get {
                return ResourceManager.GetString("вопросы_и_ответы", resourceCulture);
            }
        }
        
        internal static string Все_продукты_Quavevia {
            get {
                return ResourceManager.GetString("Все_продукты_Quavevia", resourceCulture);
            }
        }
        
        internal static string Все_продукты_Revitools {
            get {
                return ResourceManager.GetString("Все_продукты_Revitools", resourceCulture);
            }
        }
        
        internal static string Все_продукты_you_Company {
            get {
                return ResourceManager.GetString("Все_продукты_you_Company", resourceCulture);
            }
        }
        
        internal static string Все_что_вам_нужно_в_одном_месте {
            get {
                return ResourceManager.GetString("Все_что_вам_нужно_в_одном_месте", resourceCulture);
            }
        }
        
        internal static string Вставьте_Guid_набора {
            get {
                return ResourceManager.GetString("Вставьте_Guid_набора", resourceCulture);
            }
        }
        
        internal static string Вы_можете_описать_шаги {
            get {
                return ResourceManager.GetString("Вы_можете_описать_шаги", resourceCulture);
            }
        }
        
        internal static string Выберите_и_установите_требуемые_обновления {
            get {
                return ResourceManager.GetString("Выберите_и_установите_требуемые_обновления", resourceCulture);
            }
        }
        
        internal static string Выбрать_версию_продукта {
            get {
                return ResourceManager.GetString("Выбрать_версию_продукта", resourceCulture);
            }
        }
        
        internal static string Где_получить_продукты {
            get {
                return ResourceManager.GetString("Где_получить_продукты", resourceCulture);
            }
        }
        
        internal static string Дата_изменения {
            get {
                return ResourceManager.GetString("Дата_изменения", resourceCulture);
            }
        }
        
        internal static string День_когда_никто_не_сообщает_об_ошибках_в_вашей_программе {
            get {
                return ResourceManager.GetString("День_когда_никто_не_сообщает_об_ошибках_в_вашей_программе", resourceCulture);
            }
        }
        
        internal static string Добавить {
            get {
                return ResourceManager.GetString("Добавить", resourceCulture);
            }
        }
        
        internal static string Добро_пожаловать_в_службу_поддержки {
            get {
                return ResourceManager.GetString("Добро_пожаловать_в_службу_поддержки", resourceCulture);
            }
        }
        
        internal static string Добро_пожаловать_в_службу_поддержки_Company0 {
            get {
                return ResourceManager.GetString("Добро_пожаловать_в_службу_поддержки_Company0", resourceCulture);
            }
        }
        
        internal static string Если_вам_необходимы_сведения_об_обновлении_Quavevia {
            get {
                return ResourceManager.GetString("Если_вам_необходимы_сведения_об_обновлении_Quavevia", resourceCulture);
            }
        }
        
        internal static string Если_нет_возможности_воспроизвести_проблему {
            get {
                return ResourceManager.GetString("Если_нет_возможности_воспроизвести_проблему", resourceCulture);
            }
        }
        
        internal static string Загрузка_программного_продукта {
            get {
                return ResourceManager.GetString("Загрузка_программного_продукта", resourceCulture);
            }
        }
        
        internal static string Задайте_вопрос_сообществу {
            get {
                return ResourceManager.GetString("Задайте_вопрос_сообществу", resourceCulture);
            }
        }
        
        internal static string Задайте_вопрос_сообществу_Company0 {
            get {
                return ResourceManager.GetString("Задайте_вопрос_сообществу_Company0", resourceCulture);
            }
        }
        
        internal static string Задать_вопрос {
            get {
                return ResourceManager.GetString("Задать_вопрос", resourceCulture);
            }
        }
        
        internal static string Зарегистрировать_ошибку_если {
            get {
                return ResourceManager.GetString("Зарегистрировать_ошибку_если", resourceCulture);
            }
        }
        
        internal static string Информация_о_версии {
            get {
                return ResourceManager.GetString("Информация_о_версии", resourceCulture);
            }
        }
        
        internal static string Информация_о_лицензии_продукта {
            get {
                return ResourceManager.GetString("Информация_о_лицензии_продукта", resourceCulture);
            }
        }
        
        internal static string Информация_о_продукте {
            get {
                return ResourceManager.GetString("Информация_о_продукте", resourceCulture);
            }
        }
        
        internal static string Информация_о_разработчике {
            get {
                return ResourceManager.GetString("Информация_о_разработчике", resourceCulture);
            }
        }
        
        internal static string Категория {
            get {
                return ResourceManager.GetString("Категория", resourceCulture);
            }
        }
        
        internal static string Команда_часто_сможет_исследовать_проблемы {
            get {
                return ResourceManager.GetString("Команда_часто_сможет_исследовать_проблемы", resourceCulture);
            }
        }
        
        internal static string Напишите_нам_Мы_свяжемся_с_вами {
            get {
                return ResourceManager.GetString("Напишите_нам_Мы_свяжемся_с_вами", resourceCulture);
            }
        }
        
        internal static string Не_найдено {
            get {
                return ResourceManager.GetString("Не_найдено", resourceCulture);
            }
        }
        
        internal static string Не_удалось_добавить_категорию_в_параметр {
            get {
                return ResourceManager.GetString("Не_удалось_добавить_категорию_в_параметр", resourceCulture);
            }
        }
        
        internal static string Не_удалось_записать {
            get {
                return ResourceManager.GetString("Не_удалось_записать", resourceCulture);
            }
        }
        
        internal static string Необходимо_установить_или_переустановить_Excel {
            get {
                return ResourceManager.GetString("Необходимо_установить_или_переустановить_Excel", resourceCulture);
            }
        }
        
        internal static string Новые_возможности_в_последних_обновлениях {
            get {
                return ResourceManager.GetString("Новые_возможности_в_последних_обновлениях", resourceCulture);
            }
        }
        
        internal static string Обновление_программного_обеспечения {
            get {
                return ResourceManager.GetString("Обновление_программного_обеспечения", resourceCulture);
            }
        }
        
        internal static string Обучающие_видеоролики {
            get {
                return ResourceManager.GetString("Обучающие_видеоролики", resourceCulture);
            }
        }
        
        internal static string Общая_информация {
            get {
                return ResourceManager.GetString("Общая_информация", resourceCulture);
            }
        }
        
        internal static string Ознакомьтесь_с_вопросами_и_ответами {
            get {
                return ResourceManager.GetString("Ознакомьтесь_с_вопросами_и_ответами", resourceCulture);
            }
        }
        
        internal static string Опишите_проблему {
            get {
                return ResourceManager.GetString("Опишите_проблему", resourceCulture);
            }
        }
        
        internal static string Основные_сведения {
            get {
                return ResourceManager.GetString("Основные_сведения", resourceCulture);
            }
        }
        
        internal static string Осталось_дней {
            get {
                return ResourceManager.GetString("Осталось_дней", resourceCulture);
            }
        }
        
        internal static string Откуда_и_как_можно_загрузить_программы {
            get {
                return ResourceManager.GetString("Откуда_и_как_можно_загрузить_программы", resourceCulture);
            }
        }
        
        internal static string Ошибка_при_попытке_создать_общий_параметр {
            get {
                return ResourceManager.GetString("Ошибка_при_попытке_создать_общий_параметр", resourceCulture);
            }
        }
        
        internal static string Ошибка_соединения_с_базой_данных_в_Excel {
            get {
                return ResourceManager.GetString("Ошибка_соединения_с_базой_данных_в_Excel", resourceCulture);
            }
        }
        
        internal static string Параметр {
            get {
                return ResourceManager.GetString("Параметр", resourceCulture);
            }
        }
        
        internal static string Поддержка_клиентов {
            get {
                return ResourceManager.GetString("Поддержка_клиентов", resourceCulture);
            }
        }
        
        internal static string Получите_помощь_сотрудника_службы {
            get {
                return ResourceManager.GetString("Получите_помощь_сотрудника_службы", resourceCulture);
            }
        }

        internal static string Представляем_вам_приложение {
            get {
                return ResourceManager.GetString("Представляем_вам_приложение", resourceCulture);
            }
        }
        
        internal static string Проблема {
            get {
                return ResourceManager.GetString("Проблема", resourceCulture);
            }
        }
        
        internal static string Программисты_делают_все_возможное_для_устранения_ошибок {
            get {
                return ResourceManager.GetString("Программисты_делают_все_возможное_для_устранения_ошибок", resourceCulture);
            }
        }
        
        internal static string Просмотр_и_сохранение_сведений_о_лицензии {
            get {
                return ResourceManager.GetString("Просмотр_и_сохранение_сведений_о_лицензии", resourceCulture);
            }
        }
        
        internal static string Просмотр_сведений_о_лицензии {
            get {
                return ResourceManager.GetString("Просмотр_сведений_о_лицензии", resourceCulture);
            }
        }
        
        internal static string Рекомендации_по_быстрому_и_эффективному_устранению_ошибок {
            get {
                return ResourceManager.GetString("Рекомендации_по_быстрому_и_эффективному_устранению_ошибок", resourceCulture);
            }
        }
        
        internal static string Рецензии_клиентов {
            get {
                return ResourceManager.GetString("Рецензии_клиентов", resourceCulture);
            }
        }
        
        internal static string Решение {
            get {
                return ResourceManager.GetString("Решение", resourceCulture);
            }
        }
        
        internal static string Сбор_информации_для_устранения_неполадок {
            get {
                return ResourceManager.GetString("Сбор_информации_для_устранения_неполадок", resourceCulture);
            }
        }
        
        internal static string Сведения_о_новых_функциях_в_последней_версии {
            get {
                return ResourceManager.GetString("Сведения_о_новых_функциях_в_последней_версии", resourceCulture);
            }
        }
        
        internal static string Сведения_о_новых_функциях_в_последней_версии_Company0 {
            get {
                return ResourceManager.GetString("Сведения_о_новых_функциях_в_последней_версии_Company0", resourceCulture);
            }
        }
        
        internal static string Сведения_об_обновлении {
            get {
                return ResourceManager.GetString("Сведения_об_обновлении", resourceCulture);
            }
        }
        
        internal static string Справка {
            get {
                return ResourceManager.GetString("Справка", resourceCulture);
            }
        }
        
        internal static string Статус_Не_нейдено {
            get {
                return ResourceManager.GetString("Статус_Не_нейдено", resourceCulture);
            }
        }
        
        internal static string Требуется_обновление {
            get {
                return ResourceManager.GetString("Требуется_обновление", resourceCulture);
            }
        }
        
        internal static string Устранение_неполадок {
            get {
                return ResourceManager.GetString("Устранение_неполадок", resourceCulture);
            }
        }
        
        internal static string Электронная_почта {
            get {
                return ResourceManager.GetString("Электронная_почта", resourceCulture);
            }
        }
    }
}
