/*
 * Stand-in for the web services the program calls (web site settings, country files, program
 * list, call books, confirmation services and status posts). The machine has no network, so this
 * small server answers those requests on 127.0.0.1: start.sh points the host names at it in
 * /etc/hosts. It listens for http and https and hands every request to FileSite.
 *
 * Usage: mono WebServices.exe DATAFOLDER [HTTPPORT [HTTPSPORT]]   (defaults 80 and 443; 0 = off)
 * The https certificate is the one Mono's HttpListener reads for that port from
 * $XDG_CONFIG_HOME/.mono/httplistener/PORT.cer and PORT.pvk (start.sh makes them).
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace ZalleDor.WebServices
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: mono WebServices.exe DATAFOLDER [HTTPPORT [HTTPSPORT]]");
                return 2;
            }

            int httpPort = args.Length > 1 ? int.Parse(args[1]) : 80;
            int httpsPort = args.Length > 2 ? int.Parse(args[2]) : 443;
            FileSite site = new FileSite(Path.GetFullPath(args[0]));

            HttpListener listener = new HttpListener();
            // "+" takes every host name, so one listener serves all the names in /etc/hosts.
            if (httpPort > 0)
            {
                listener.Prefixes.Add("http://+:" + httpPort + "/");
            }
            if (httpsPort > 0)
            {
                listener.Prefixes.Add("https://+:" + httpsPort + "/");
            }
            listener.Start();
            Console.WriteLine("Web services stand-in serving " + site.DataFolder + " on http " + httpPort + ", https " + httpsPort);

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                // Each request on its own pool thread, so a slow client does not hold up the others.
                ThreadPool.QueueUserWorkItem(delegate { site.Handle(context); });
            }
        }
    }
}
