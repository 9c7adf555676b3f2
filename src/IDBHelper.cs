/*
 * Two interfaces, each supplying a SqlConnection through GetConnection.
 */
using Microsoft.Data.SqlClient;

namespace SeltaVel
{
    public interface IDBHelper
    {
        SqlConnection GetConnection();
    }
    public interface IDBHelper1
    {
        SqlConnection GetConnection();
    }
}
