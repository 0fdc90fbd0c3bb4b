/*
 * Looks up a single text value for one object in an SQLite database file. It builds a query from
 * the given column expression and table clause, filters it by the ID parameter, and returns the
 * first column of the first matching row as a string. A missing file, a failure to open the file,
 * a query error or no matching row all return an empty string, so callers never get an exception
 * from this method.
 */
using System;
using System.Data.SQLite;
using System.IO;

namespace Maler
{
    /// <summary>
    /// Загрузка данных из Базы данных.
    /// </summary>
    class SQLiteDBLoader : AbstractDBLoader
    {
        /// <summary>
        /// Получить информацию об объекте. Проверка существует ли база данных, недопустимы любые исключения.
        /// </summary>
        /// <param name="FileNameDB"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        internal override string GetInfoByObjectId(string FileNameDB, string strSELECT, string strFROM, string id)
        {
            // A file that does not exist returns "" before any connection is created.
            if (File.Exists(FileNameDB))
            {
                try
                {
                    SQLiteConnection conn = new SQLiteConnection("Data Source=" + FileNameDB);
                    conn.Open();
                    string textToReturn = "";
                    try
                    {
                        SQLiteCommand mycommand = new SQLiteCommand(conn);
                        // Only the id is bound as a parameter, while strSELECT and strFROM are
                        // pasted into the SQL text as they are. For example, "Name", "Streets" and
                        // "5" give "SELECT Name FROM Streets Where ID=@id" with @id bound to "5".
                        mycommand.CommandText = "SELECT " + strSELECT + " FROM " + strFROM + " Where ID=@id";
                        mycommand.Parameters.AddWithValue("@id", id);
                        SQLiteDataReader reader = mycommand.ExecuteReader();
                        // Only the first row and column 0 are read; with no row, textToReturn
                        // keeps its initial "".
                        if (reader.Read())
                            textToReturn = reader.GetValue(0).ToString();
                    }
                    catch (Exception ce)
                    {
                        // A query failure yields "" here, and execution still reaches the Close
                        // below.
                        textToReturn = "";
                    }

                    conn.Close();
                    return textToReturn;
                }
                catch (Exception e){ 
                    // Reached when building or opening the connection fails.
                    return "";
                }
            }
            else
            {
                return "";
            }
        }
    }
}
