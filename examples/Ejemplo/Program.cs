// What a client program does with the COM class: Ejemplo SERVER USER PASSWORD (SERVER as host:port).
using System;
using KNmPamdeBD;

using (KNmPamde kactus = new KNmPamde())
{
    // The second argument is the service name appended to the address; it has to match the
    // endpoint name the server exposes.
    kactus.Set_Appserver(args[0], "KNmPamdeWCF");
    // A nonzero result means the login was refused, and error holds the server's text.
    if (kactus.ProgramLogin(new object[] { args[1], args[2] }, out object usuario, out string error) != 0)
    {
        Console.WriteLine("Login: " + error);
        return;
    }
    // usuario is an object[] whose first element is the user name.
    Console.WriteLine("Login: " + ((object[])usuario)[0]);

    // The first element is the SQL, and the following ones are bound as @p1, @p2 in order.
    kactus.EjecutarSQL(new object[] { "CREATE TABLE IF NOT EXISTS CIUDADES (CODIGO, NOMBRE)" }, out _, out _);
    kactus.EjecutarSQL(new object[] { "INSERT INTO CIUDADES VALUES (@p1, @p2)", 1, "Bogotá" }, out _, out _);
    kactus.EjecutarSQL(new object[] { "INSERT INTO CIUDADES VALUES (@p1, @p2)", 2, "Medellín" }, out _, out _);

    object parametros = DBNull.Value, owner = null;
    // A Count of -1 reads every row, and an empty CommandText reads the whole named table.
    object filas = kactus.AS_GetRecords("CIUDADES", -1, out int leidas, 0, "", ref parametros, ref owner);
    Console.WriteLine(leidas + " filas:");
    foreach (object[] fila in (object[])filas)
    {
        Console.WriteLine("  " + string.Join(" | ", fila));
    }
    Console.WriteLine("Fecha del servidor: " + kactus.BuscarFechaServidor());
}
