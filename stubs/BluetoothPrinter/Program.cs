// Заменитель Bluetooth-принтера этикеток (Zebra, TSC; профиль SPP) - устройства, которого здесь нет.
// Клиент терминала вне Windows CE отправляет ему задания печати (Utils.SendBluetoothData) по TCP на адрес
// из настройки PrinterStandInAddress; принтер ничего не печатает, а дописывает каждое задание в файл.
// Запуск: BluetoothPrinter.exe [порт (9100)] [файл (printed.prn)]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace BluetoothPrinter
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 9100;
            string path = args.Length > 1 ? args[1] : "printed.prn";
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Принтер ждёт заданий на 127.0.0.1:{0}, записывает в {1}", port, Path.GetFullPath(path));
            while (true)
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                using (var file = new FileStream(path, FileMode.Append, FileAccess.Write))
                {
                    long before = file.Length;
                    stream.CopyTo(file);
                    Console.WriteLine("{0:HH:mm:ss} получено байт: {1}", DateTime.Now, file.Length - before);
                }
            }
        }
    }
}
