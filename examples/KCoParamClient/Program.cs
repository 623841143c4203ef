// Plays the Delphi COM caller: KCoParamClient.exe host port user sql
using System;
using KCoParamBD;

class Program
{
    static void Main(string[] args)
    {
        // Needs four arguments in the order host, port, user, SQL text. The first two choose the
        // server before any call, and the user is sent as a one-element array.
        KCoParam servidor = new KCoParam();
        servidor.Set_Appserver(args[0], args[1]);
        object salida;
        string error;
        int codigo = servidor.ProgramLogin(new object[] { args[2] }, out salida, out error);
        Console.WriteLine("ProgramLogin: {0} {1}", codigo, error);
        if (codigo == 0)
        {
            Console.WriteLine("BuscarFechaServidor: {0}", servidor.BuscarFechaServidor());
            codigo = servidor.EjecutarSQL(new object[] { args[3] }, out salida, out error);
            // salida must be an object[] here; its elements are printed joined by '|'.
            Console.WriteLine("EjecutarSQL: {0} {1} {2}", codigo, error, String.Join("|", (object[])salida));
        }
        servidor.Dispose();
    }
}
