/*
 * Builds the full path of the app's SQLite database file by joining a fixed file name onto the
 * Personal special folder.
 */
using System;
using System.IO;
using BeldaRo.DependencyServices;

namespace BeldaRo.Droid.DependencyServices
{
    public class SQLiteDependencyServiceAndroid : ISQLiteDependencyService
	{
		public string GetDatabasePath()
		{
			var databaseName = "TelbedorTestOne.db3";
			var docFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			return Path.Combine(docFolder, databaseName);
		}
	}
}
