/*
 * Exports one system-log row through SystemLogVm to a temporary file and compares the file's
 * Windows-1251 text with a header line and one data line.
 */
using System;
using System.IO;
using System.Text;
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.Data;
using JALTEVIK.ViewModels.SystemLog;
using Xunit;

namespace JALTEVIK.Tests.SystemLog
{
    public class SystemLogExportTests
    {
        [Fact]
        public void ExportWritesTheHeaderAndOneSemicolonLineARecordInWindows1251()
        {
            // GetTempFileName creates an empty file, which the export writes into.
            var file = Path.GetTempFileName();
            var row = new system_log_view
            {
                datetime = new DateTime(2024, 3, 5, 14, 7, 9), username = "admin", device = "Камера 1", channel = "Канал 2",
                general_name = "Система", subtype_name = "Архив", concrete_name = "Папка записи создана", message = "Создана папка"
            };

            // The view model gets no settings view model; the export alone is used.
            var exported = new SystemLogVm(new SystemLogService(), null).ExportSystemLog(file, new object[] { row });

            Assert.True(exported);
            var text = File.ReadAllText(file, Encoding.GetEncoding("windows-1251"));
            // The file is deleted before the assert, so it is removed even when the text differs.
            File.Delete(file);
            // Fields are joined by semicolons and each line ends with \n; the row's datetime
            // becomes a day.month.year date field and an hours:minutes:seconds time field.
            Assert.Equal("Дата;Время;Пользователь;Устройство;Канал;Тип события;Подтип события;Событие;Сообщение\n" +
                         "05.03.2024;14:07:09;admin;Камера 1;Канал 2;Система;Архив;Папка записи создана;Создана папка\n", text);
        }
    }
}
