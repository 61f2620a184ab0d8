// Plays the desktop application's part, since there is no COM here:
// Example.exe HOST PORT USER PASSWORD [SQL...]
using KNmNovatBD;
using System;
using System.Linq;

class Example
{
    static string Show(object values) => values is object[] array ? string.Join(" | ", array) : Convert.ToString(values);

    static void Main(string[] args)
    {
        var novat = new KNmNovat();
        novat.Set_Appserver(args[0], args[1]);
        object data;
        string error;
        int result = novat.ProgramLogin(new object[] { args[2], args[3] }, out data, out error);
        Console.WriteLine("ProgramLogin: " + result + " [" + Show(data) + "] " + error);
        // A refused login ends the run, as the session is not open for the calls below.
        if (result == 0)
        {
            Console.WriteLine("BuscarFechaServidor: " + novat.BuscarFechaServidor());
            foreach (var sql in args.Skip(4))
            {
                result = novat.EjecutarSQL(new object[] { sql }, out data, out error);
                Console.WriteLine("EjecutarSQL: " + result + " [" + Show(data) + "] " + error);
            }
        }
        novat.Dispose();
    }
}
