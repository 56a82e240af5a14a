// Starts the stand-in of the game's server: dotnet run --project stubs/AhorcadoServer -- [PORT] [--players FILE]
// Port and zone come from the client's config.xml (run from the project's root), a port given here wins.
using System;
using System.Threading;
using System.Xml;

public static class Program
{
	public static void Main(string[] args)
	{
		XmlDocument config = new XmlDocument();
		config.Load("src/Assets/Resources/Xml/config.xml");
		int i = Array.IndexOf(args, "--players");
		string jugadores = i >= 0 ? args[i + 1] : "jugadores.txt";
		int puerto = args.Length > 0 && i != 0 ? int.Parse(args[0]) : int.Parse(config.GetElementsByTagName("port")[0].InnerText);
		string zona = config.GetElementsByTagName("zone")[0].InnerText;
		new ServidorAhorcado(puerto, zona, jugadores).Start();
		Console.WriteLine("Servidor Ahorcado (stand-in) en 127.0.0.1:" + puerto + ", zona " + zona + ", jugadores en " + jugadores);
		Thread.Sleep(Timeout.Infinite);
	}
}
