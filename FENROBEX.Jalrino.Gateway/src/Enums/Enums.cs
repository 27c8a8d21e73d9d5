namespace FENROBEX.Jalrino.Gateway.Enums
{
    /// <summary>
    /// Values follow on from 5: Dip is 6 and Swell is 7.
    /// </summary>
    public enum EventTypeEnum : byte
    {
        Interrupt = 5,
        Dip,
        Swell
    }

    /// <summary>
    /// With no explicit values, Running is 0 and so is the default.
    /// </summary>
    enum GatewayState
    {
        Running,
        Suspended,
        Closed
    }

    ///<summary>
    ///    Код результатов выполнения команды.
    /// </summary>
    public enum JalrinoErrorEnum : ushort
    {
        /// <summary>
        /// Device result codes are fixed numbers; 9, 10, 20 and 21 are not defined here, so a raw
        /// value may fall outside the named members.
        /// </summary>
        NoError = 0,
        DataNotReady = 1, // Данные не готовы
        WrongCmd = 2, // Неверная команда (параметры)
        WrongCmd1 = 3, // Неверная команда в пакете параметров
        NoData = 4, // Нет данных(для чтения) (нет записей)
        /// <summary>
        /// This and LastMessageInProtocolData, LastData and PackageContainesFinalData mark the end
        /// of a read rather than a failure.
        /// </summary>
        DipAndSwellEventLogEmpty = 5, // Журнал провалов и перенапряжений полностью считан
        WrongRequestTime = 6, // Неверное время запроса (учет, профиль)
        /// <summary>
        /// Asks the caller to pause before retrying.
        /// </summary>
        DeviceBusy = 7, // Прибор занят, требуется пауза
        NoDataInAvgInterval = 8, // В указанном интервале нет данных
        WritingCoefficientsInCalibMode = 11, // Запись коэффициентов разрешена только в режиме калибровки
        LastMessageInProtocolData = 12, // Конец данных массива '"Записи протокола"'
        NoDataInInterval = 13, // В указанном интервале нет данных
        LastData = 14, // Данные полностью считаны
        PasswordActiveMessageDeclined = 15, // Сообщение с Паролем и родительской записью нельзя отклонить
        WrongDataFormat = 16, // Неверный формат записи
        WrongPassword = 17, // Неверный Пароль
        StopModeRequired = 18, // Требуется перевод в STOP
        DeviceStarted = 19, // Прибор запущен
        UnreachableInterval = 22, // Запрашивается время в будущем
        PackageContainesFinalData = 23, // В пакете есть конечные данные при текущих параметрах
        DataNotFound = 24, // Данные не найдены
        DataRecordEmpty = 25, // В записи отсутствуют данные
        DataForInterval = 26, // Данные за интервал
        UnauthorizedOperationMode = 27, // Переключение в режим несанкционированно
        DayTimeCorrectionOutOfBounds = 28, // Корректировка дневного хода за допустимые пределы
        WritingSecondIntervalDataError = 29, // Ошибка записи данных второго интервала
        UsedRequestNumber = 30, // Запрос с таким номером уже был
        DateTimeNotSet = 31, // Дата - время не установлены
        ParamSecondIntervalError = 32, // Ошибка параметров второго интервала
    }
}
