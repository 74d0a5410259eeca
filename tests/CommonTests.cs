/*
 * Integration tests call CommonDataAccessLayer's stored-procedure wrappers with the token
 * validation procedure. A valid call uses the fixture's Token, a failed one uses a fresh random
 * GUID, and an error is produced by naming a procedure that does not exist. Most wrappers come in
 * two forms: one takes a command and one takes it by ref, and the ref calls are tried both with a
 * connection the test opened and without one. The checks show where each wrapper places the
 * procedure's status and message: Status/RData/RCode, or Data/Status/Message/RCode for the GridApi
 * variants.
 */
using System.Data;
using System.Data.SqlClient;
using Xunit;
using static Brarolio.Service_DataAccessLayer.Tests.StandInFixture;

namespace Brarolio.Service_DataAccessLayer.Tests
{
    [Collection("StandIn")]
    public class CommonTests
    {
        private readonly CommonDataAccessLayer common = new CommonDataAccessLayer();

        /// <summary>
        /// new Guid throws on text that is not a GUID, so only GUID strings may be passed. The same
        /// two parameters serve every test, including the calls to the unknown procedure.
        /// </summary>
        private static SqlCommand TokenCommand(string token)
        {
            var cmd = new SqlCommand { CommandType = CommandType.StoredProcedure };
            cmd.Parameters.Add("@tokenID", SqlDbType.UniqueIdentifier).Value = new Guid(token);
            cmd.Parameters.Add("@interval", SqlDbType.Int).Value = 240;
            return cmd;
        }

        private static SqlConnection Open()
        {
            // The connection is built from the GridConnection entry in the application
            // configuration and opened here. Callers dispose it with using.
            var con = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["GridConnection"].ConnectionString);
            con.Open();
            return con;
        }

        [Fact]
        public void IsTokenValidAcceptsOnlyAKnownToken()
        {
            // An empty token gives false rather than throwing.
            Assert.False(common.IsTokenValid(""));
            Assert.True(common.IsTokenValid(Token));
            Assert.False(common.IsTokenValid(Guid.NewGuid().ToString()));
        }

        [Fact]
        public void AddUpdateDataGivesTheProcedureStatusAndMessage()
        {
            var own = common.AddUpdateData("dbo.Proc_BOS_Auth_ValidateToken", TokenCommand(Token), true, true);
            // For a valid token the procedure's status shows up both as Status and as RData, and
            // its message shows up as RCode.
            Assert.Equal((1, 1, "Token is Valid"), (own.Status, own.RData, own.RCode));

            using var con = Open();
            var cmd = TokenCommand(Guid.NewGuid().ToString());
            cmd.Connection = con;
            // The ref overload runs on the connection the test assigned and opened. The GridApi
            // ref call below passes a command without a connection and still gets a result.
            var onCallers = common.AddUpdateData("dbo.Proc_BOS_Auth_ValidateToken", ref cmd, true, true);
            Assert.Equal((0, "Token is Invalid"), (onCallers.Status, onCallers.RCode));

            var old = common.AddUpdateDataOld("dbo.Proc_BOS_Auth_ValidateToken", TokenCommand(Token), true, true);
            Assert.Equal((1, 1, "Token is Valid"), (old.Status, old.RData, old.RCode));
        }

        [Fact]
        public void AddUpdateDataGridApiGivesTheProcedureStatusAndMessage()
        {
            var plain = common.AddUpdateDataGridApi("dbo.Proc_BOS_Auth_ValidateToken", TokenCommand(Token), true, true);
            // In the GridApi result, the procedure's status appears in both Data and Status, and
            // its message appears in both Message and RCode.
            Assert.Equal((1, 1, "Token is Valid", "Token is Valid"), (plain.Data, plain.Status, plain.Message, plain.RCode));

            var cmd = TokenCommand(Guid.NewGuid().ToString());
            var byRef = common.AddUpdateDataGridApi("dbo.Proc_BOS_Auth_ValidateToken", ref cmd, true, true);
            Assert.Equal((0, "Token is Invalid"), (byRef.Data, byRef.Message));
        }

        [Fact]
        public void FetchDataGivesTheProcedureStatusAndMessage()
        {
            var own = common.FetchData("dbo.Proc_BOS_Auth_ValidateToken", TokenCommand(Token), true, true);
            Assert.Equal((1, "Token is Valid"), (own.Status, own.Message));
            Assert.NotNull(own.RData);

            using var con = Open();
            var cmd = TokenCommand(Token);
            cmd.Connection = con;
            var onCallers = common.FetchData("dbo.Proc_BOS_Auth_ValidateToken", ref cmd, true, true);
            Assert.Equal((1, "Token is Valid"), (onCallers.Status, onCallers.RCode));
        }

        [Fact]
        public void FetchDataOfAnUnknownProcedureGivesMinusOneAndNoData()
        {
            using var con = Open();
            var cmd = TokenCommand(Token);
            cmd.Connection = con;
            var response = common.FetchData("dbo.Proc_Unknown", ref cmd, true, true);
            // The SQL error is caught and turned into Status -1 with no RData. Its server message
            // is passed on in Message, so the caller sees the text instead of an exception.
            Assert.Equal(-1, response.Status);
            Assert.Null(response.RData);
            Assert.Contains("Could not find stored procedure", response.Message);

            var own = common.FetchData("dbo.Proc_Unknown", TokenCommand(Token), true, true);
            Assert.Equal(-1, own.Status);
            Assert.Null(own.RData);
            Assert.Contains("Could not find stored procedure", own.Message);
        }

        [Fact]
        public void WriteCallsOfAnUnknownProcedureGiveMinusOne()
        {
            Assert.Equal(-1, common.AddUpdateData("dbo.Proc_Unknown", TokenCommand(Token), true, true).Status);
            Assert.Equal(-1, common.AddUpdateDataOld("dbo.Proc_Unknown", TokenCommand(Token), true, true).Status);
            // The GridApi variants report the failure as -1 in Data, where the other wrappers use
            // Status.
            Assert.Equal(-1, common.AddUpdateDataGridApi("dbo.Proc_Unknown", TokenCommand(Token), true, true).Data);
            var cmd = TokenCommand(Token);
            Assert.Equal(-1, common.AddUpdateDataGridApi("dbo.Proc_Unknown", ref cmd, true, true).Data);
        }
    }
}
