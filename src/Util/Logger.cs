using System;
using System.IO;

namespace Expert.Kassa.Util
{
    /// <summary>
    /// Журнал ошибок: строка с датой и источником дописывается в файл log.txt
    /// </summary>
    public static class Logger
    {
        private static readonly object locker = new object();

        public static void Error(string message, string source)
        {
            lock (locker)
            {
                File.AppendAllText("log.txt", string.Format("{0:dd.MM.yyyy HH:mm:ss} [{1}] {2}{3}", DateTime.Now, source, message, Environment.NewLine));
            }
        }

        public static void Error(Exception ex, string source)
        {
            Error(ex.ToString(), source);
        }
    }
}
