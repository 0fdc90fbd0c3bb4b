namespace Maler
{
    /// <summary>
    /// Интерфейс, абстрактный класс, для загрузки данных объекта из Базы Данных.
    /// GetInfoByObjectId, получить строку из указанной SQLite Базы Данных.
    /// FileNameDB, Имя файла Базы Данных.
    /// strSELECT, Информация после SELECT в SQL выражении.
    /// strFROM, Информация после FROM в SQL выражении.
    /// id, Уникальный код объекта.
    /// Результат, Cтрока с информацией.
    /// </summary>
    class AbstractDBLoader
    {
        /// <summary>
        /// The base returns null, but EmptyDBLoader and SQLiteDBLoader return an empty string, so
        /// code that calls the base directly must handle null.
        /// </summary>
        internal virtual string GetInfoByObjectId(string FileNameDB, string strSELECT, string strFROM, string id)
        {
            return null;
        }
    }
    /// <summary>
    /// Пустая загрузка данных из Базы данных (SQLite).
    /// </summary>
    class EmptyDBLoader : AbstractDBLoader
    {
        /// <summary>
        /// Returns an empty string for any input and never opens a database, so callers always get
        /// a non-null result.
        /// </summary>
        internal override string GetInfoByObjectId(string FileNameDB, string strSELECT, string strFROM, string id)
        {
            return "";
        }
    }
}
