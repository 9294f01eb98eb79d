/*
 * Platform hook returning the file path of the SQLite database.
 */
using System;

namespace BeldaRo.DependencyServices
{
    public interface ISQLiteDependencyService
    {
        String GetDatabasePath();
    }
}
