// Does the desktop COM client's part: Example.exe host:port service user [sql]
using System;
using ComBridge;

public static class Program
{
    public static void Main(string[] args)
    {
        AppServerComBridge bridge = new AppServerComBridge();
        try
        {
            bridge.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int result = bridge.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + result + " " + error);
            if (result == 0)
            {
                Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());
                result = bridge.EjecutarSQL(new object[] { args.Length > 3 ? args[3] : "select 1" }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + result + " " + string.Join(",", (object[])dataOut));
            }
        }
        // A COM client gets any exception of the bridge as a COM error and shows its text.
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
        finally
        {
            bridge.Dispose();
        }
    }
}
