using KNmNovatBD;
using NovatServer;
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

/// <summary>
/// Drives the stand-in server through KNmNovat as the desktop application does. The tests share
/// one server, its database and one logged-in session, so each uses tables of its own.
/// </summary>
public class KNmNovatTests
{
    static readonly int Port = FreePort();
    /// <summary>
    /// Port is declared above Host because static initializers run in textual order, so Open
    /// receives the port FreePort already chose.
    /// </summary>
    static readonly ServiceHost Host = NovatService.Open(Port);

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // Port 0 lets the system pick a free port. Stopping the listener releases it so the server
        // can bind it.
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // Under Mono the server's listener now and then loses a new connection, which then waits
    // for the accept timeout (10 minutes), so the tests open as few sessions as they can.
    static readonly KNmNovat novat = Connect(Port);

    static KNmNovat Connect(int port, string password = "clave")
    {
        var novat = new KNmNovat();
        novat.Set_Appserver("localhost", port.ToString());
        object data;
        string error;
        novat.ProgramLogin(new object[] { "ana", password }, out data, out error);
        return novat;
    }

    static object[] Sql(KNmNovat session, params object[] sqlAndParameters)
    {
        object data;
        string error;
        Assert.Equal(0, session.EjecutarSQL(sqlAndParameters, out data, out error));
        return (object[])data;
    }

    [Fact]
    public void ProgramLoginChecksTheCredentials()
    {
        // A fresh session is used so a failed login cannot touch the shared one.
        using (var login = new KNmNovat())
        {
            login.Set_Appserver("localhost", Port.ToString());
            object data;
            string error;
            Assert.Equal(0, login.ProgramLogin(new object[] { "ana", "clave" }, out data, out error));
            Assert.Equal("ana", ((object[])data)[0]);
            Assert.StartsWith("urn:uuid:", (string)((object[])data)[1]);
            Assert.Equal(1, login.ProgramLogin(new object[] { "ana", "" }, out data, out error));
            Assert.Equal("Usuario o clave no validos", error);
        }
    }

    [Fact]
    public void CallsBeforeLoginFail()
    {
        using (var fresh = new KNmNovat())
        {
            fresh.Set_Appserver("localhost", Port.ToString());
            object data;
            Assert.Equal("Sesion no iniciada", Assert.Throws<COMException>(() => fresh.Generic(new object[0], out data)).Message);
        }
    }

    [Fact]
    public void GenericReturnsItemsAfterUserAndCompany()
    {
        // This changes the shared session, so later Generic calls in any test see this company.
        novat.AsignaEmpresa(new object[] { "ACME" });
        object data;
        Assert.Equal(2, novat.Generic(new object[] { "x", 5 }, out data));
        Assert.Equal(new object[] { "ana", "ACME", "x", 5 }, (object[])data);
    }

    [Fact]
    public void BuscarFechaServidorGivesTheServerDate()
    {
        // The window of one minute allows for the time the call takes.
        Assert.InRange(novat.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void EjecutarSQLRunsStatementsWithParameters()
    {
        Assert.Empty(Sql(novat, "CREATE TABLE SQL1 (ID, NOMBRE)"));
        Sql(novat, "INSERT INTO SQL1 VALUES (?, ?)", 1, "uno");
        // Rows come back flattened into one array, and SQLite integers come back as long.
        Assert.Equal(new object[] { 1L, "uno" }, Sql(novat, "SELECT * FROM SQL1"));
        object data;
        string error;
        // A failing statement gives status 1 and the SQLite message instead of throwing.
        Assert.Equal(1, novat.EjecutarSQL(new object[] { "SELECT * FROM NADA" }, out data, out error));
        Assert.Contains("no such table: NADA", error);
    }

    [Fact]
    public void AS_GetProviderNamesListsTables()
    {
        Sql(novat, "CREATE TABLE PROV1 (ID)");
        Assert.Contains("PROV1", ((string)novat.AS_GetProviderNames()).Split(','));
    }

    [Fact]
    public void AS_GetRecordsNormalisesItsArguments()
    {
        Sql(novat, "CREATE TABLE REC1 (ID, NOMBRE)");
        Sql(novat, "INSERT INTO REC1 VALUES (1, 'uno'), (2, 'dos'), (3, 'tres')");
        int recs;
        object owner = null, parms = new object[] { 2 };
        var packet = (string)novat.AS_GetRecords("REC1", 2, out recs, 0, "", ref parms, ref owner);
        Assert.Equal(2, recs);
        Assert.Contains("<NOMBRE>dos</NOMBRE>", packet);
        Assert.DoesNotContain("tres", packet);
        // The ref argument comes back as an empty string after the call.
        Assert.Equal("", parms);
        parms = new object[] { 2 };
        // A count of -1 means no row limit.
        packet = (string)novat.AS_GetRecords("REC1", -1, out recs, 0, "SELECT * FROM REC1 WHERE ID > ?", ref parms, ref owner);
        Assert.Equal(1, recs);
        Assert.Contains("tres", packet);
        // DBNull stands for no parameters, and a single non-array value is taken as the one
        // parameter.
        parms = DBNull.Value;
        novat.AS_GetRecords("REC1", -1, out recs, 0, null, ref parms, ref owner);
        Assert.Equal(3, recs);
        parms = 1;
        packet = (string)novat.AS_GetRecords("REC1", -1, out recs, 0, "SELECT * FROM REC1 WHERE ID = ?", ref parms, ref owner);
        Assert.Equal(1, recs);
        Assert.Contains("uno", packet);
    }

    [Fact]
    public void AS_ApplyUpdatesInsertsTheDelta()
    {
        Sql(novat, "CREATE TABLE UPD1 (ID INTEGER UNIQUE, NOMBRE)");
        object owner = null;
        int errors;
        // A null reply from the server arrives as DBNull. The second row has no NOMBRE element and
        // is stored as null.
        Assert.Equal(DBNull.Value, novat.AS_ApplyUpdates("UPD1",
            "<DocumentElement><UPD1><ID>1</ID><NOMBRE>uno</NOMBRE></UPD1><UPD1><ID>2</ID></UPD1></DocumentElement>", -1, out errors, ref owner));
        Assert.Equal(0, errors);
        Assert.Equal(new object[] { 1L, "uno", 2L, null }, Sql(novat, "SELECT * FROM UPD1"));
        // ID 1 fails the UNIQUE check but ID 3 is still inserted, because MaxErrors -1 never stops
        // the loop. That leaves 3 rows.
        var reply = novat.AS_ApplyUpdates("UPD1", "<DocumentElement><UPD1><ID>1</ID></UPD1><UPD1><ID>3</ID></UPD1></DocumentElement>", -1, out errors, ref owner);
        Assert.Equal(1, errors);
        Assert.Contains("UNIQUE", (string)reply);
        Assert.Equal(new object[] { 3L }, Sql(novat, "SELECT COUNT(*) FROM UPD1"));
    }

    [Fact]
    public void AS_ExecuteRunsACommandWithItsParameter()
    {
        Sql(novat, "CREATE TABLE EXE1 (ID)");
        object owner = null, parms = 7;
        novat.AS_Execute("EXE1", "INSERT INTO EXE1 VALUES (?)", ref parms, ref owner);
        Assert.Equal(new object[] { 7L }, Sql(novat, "SELECT * FROM EXE1"));
    }

    [Fact]
    public void ProviderRequestsAnswerFromTheTable()
    {
        Sql(novat, "CREATE TABLE REQ1 (CODIGO, NOMBRE)");
        Sql(novat, "INSERT INTO REQ1 VALUES ('A', 'uno'), ('B', 'dos')");
        object owner = null;
        Assert.Equal("CODIGO,NOMBRE", novat.AS_GetParams("REQ1", ref owner));
        var packet = (string)novat.AS_RowRequest("REQ1", "B", 0, ref owner);
        Assert.Contains("dos", packet);
        Assert.DoesNotContain("uno", packet);
        Assert.Equal("uno", novat.AS_DataRequest("REQ1", new object[] { "SELECT NOMBRE FROM REQ1 WHERE CODIGO = ?", "A" }));
        Assert.Throws<COMException>(() => novat.AS_DataRequest("REQ1", DBNull.Value));
    }

    [Fact]
    public void ProgramBookkeepingCalls()
    {
        novat.ActualizarSalidas("SAL1");
        Assert.Equal(new object[] { "ana" }, Sql(novat, "SELECT USUARIO FROM SALIDAS WHERE PROGRAMA = 'SAL1'"));
        Sql(novat, "INSERT INTO PROGRAMAS VALUES ('P1', '/p/uno'), ('P2', '/p/dos')");
        object paths;
        novat.BuscarPathProgramaArreglo(new object[] { "P2", "NO", "P1" }, "", "", "", out paths);
        // An unknown code yields null in its slot, and the input order is kept.
        Assert.Equal(new object[] { "/p/dos", null, "/p/uno" }, (object[])paths);
        int first = novat.GenerarRMT(new object[] { "a", "b" });
        Assert.Equal(first + 1, novat.GenerarRMT(new object[] { "c" }));
    }

    /// <summary>
    /// Drop closes the host and reopens it on the same port. Only the in-memory database is static,
    /// so tables survive but the server forgets the session.
    /// </summary>
    [Fact]
    public void CallsReconnectAfterADroppedConnection()
    {
        int port = FreePort();
        var host = NovatService.Open(port);
        void Drop()
        {
            host.Close();
            host = NovatService.Open(port);
        }
        var dropped = Connect(port);
        Sql(dropped, "CREATE TABLE RECON1 (ID)");
        Drop();
        // This succeeds only if KNmNovat reconnects and logs in again by itself, since the server
        // rejects calls from a session without a login.
        Assert.Empty(Sql(dropped, "SELECT * FROM RECON1"));
        Drop();
        int recs;
        object owner = null, parms = DBNull.Value;
        dropped.AS_GetRecords("RECON1", -1, out recs, 0, null, ref parms, ref owner);
        Assert.Equal(0, recs);
        Drop();
        // After a third drop the call fails, and the message is the exception type name followed
        // by the text, with nothing between them.
        Assert.Equal("System.TimeoutException" + "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente",
            Assert.Throws<COMException>(() => dropped.AS_GetProviderNames()).Message);
        // Connect ignores the failed login, so this session holds a bad password. When it
        // reconnects after the drop, the repeated login reports the login error instead of a
        // timeout.
        dropped = Connect(port, "");
        Drop();
        Assert.Equal("Usuario o clave no validos",
            Assert.Throws<COMException>(() => dropped.AS_GetRecords("RECON1", -1, out recs, 0, null, ref parms, ref owner)).Message);
        // Closes the host so its port is freed.
        host.Close();
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        var disposed = Connect(Port);
        disposed.Dispose();
        Assert.Throws<COMException>(() => disposed.BuscarFechaServidor());
    }

    [Fact]
    public void ArgumentsMustBeArrays()
    {
        object data;
        // Generic lets the cast error through as it is, while BuscarPathProgramaArreglo wraps it
        // in a COMException.
        Assert.Throws<InvalidCastException>(() => novat.Generic("x", out data));
        Assert.Contains("System.InvalidCastException", Assert.Throws<COMException>(() => novat.BuscarPathProgramaArreglo("x", "", "", "", out data)).Message);
    }
}
