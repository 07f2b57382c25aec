// Заменитель 1С:Предприятия: COM-соединение (V8x.COMConnector) и объект приложения (V8x.Application).
// Под Mono COM нет: настройка ProgId сервера указывает имя этого .NET-типа ("OneEs.ComConnector, OneEs").
// Строка соединения как у файловой базы 1С: File="<каталог базы или файл данных XML>";Usr="...";Pwd="...";
// относительные пути (базы и файла обработки) отсчитываются от каталога программы.
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace OneEs
{
    /// <summary>
    /// COM-соединение: Connect возвращает соединение с базой
    /// </summary>
    public class ComConnector
    {
        public Connection Connect(string connectionString)
        {
            return new Connection(connectionString);
        }
    }

    /// <summary>
    /// Объект приложения: Connect подключает само приложение к базе
    /// </summary>
    public class Application
    {
        private Connection _connection;

        public bool Connect(string connectionString)
        {
            _connection = new Connection(connectionString);
            return true;
        }

        public ExternalDataProcessorManager ExternalDataProcessors
        {
            get
            {
                if (_connection == null)
                    throw new InvalidOperationException("Приложение не подключено к информационной базе");
                return _connection.ExternalDataProcessors;
            }
        }
    }

    /// <summary>
    /// Соединение с информационной базой (файл данных XML)
    /// </summary>
    public class Connection
    {
        /// <summary>
        /// Имя файла данных в каталоге базы
        /// </summary>
        public const string DataFileName = "OneEsData.xml";

        internal OneEsData Data { get; private set; }

        public Connection(string connectionString)
        {
            var match = Regex.Match(connectionString ?? "", "File\\s*=\\s*\"?([^\";]*)\"?", RegexOptions.IgnoreCase);
            if (!match.Success)
                throw new ArgumentException("Строка соединения не содержит параметра File: " + connectionString);
            var path = FullPath(match.Groups[1].Value);
            if (Directory.Exists(path))
                path = Path.Combine(path, DataFileName);
            if (!File.Exists(path))
                throw new FileNotFoundException("Информационная база не обнаружена: " + path, path);
            Data = OneEsData.Load(path);
        }

        public ExternalDataProcessorManager ExternalDataProcessors
        {
            get { return new ExternalDataProcessorManager(this); }
        }

        /// <summary>
        /// Относительные пути - от каталога программы
        /// </summary>
        internal static string FullPath(string path)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
        }
    }

    /// <summary>
    /// Менеджер внешних обработок: Create открывает файл внешней обработки
    /// </summary>
    public class ExternalDataProcessorManager
    {
        private readonly Connection _connection;

        internal ExternalDataProcessorManager(Connection connection)
        {
            _connection = connection;
        }

        public DataProcessor Create(string fileName)
        {
            return Create(fileName, true);
        }

        public DataProcessor Create(string fileName, bool safeMode)
        {
            if (!File.Exists(Connection.FullPath(fileName)))
                throw new FileNotFoundException("Файл внешней обработки не найден: " + fileName, fileName);
            return new DataProcessor(_connection.Data);
        }
    }
}
