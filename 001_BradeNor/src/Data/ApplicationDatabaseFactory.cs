namespace BradeNor.Data {
	using System.Data.Common;
	using System.ServiceProcess;
	using System.Timers;

	using BradeNor;
	using BradeNor.Properties;
	using BradeNor.Security;

	/// <summary>
	/// Builds the data actor from the database type and connection string stored in the application
	/// Settings.
	/// </summary>
	public static class ApplicationDatabaseFactory {
		/// <summary>
		/// Static Factory Method for retrieving a DataActor for the first entry in the Settings file
		/// </summary>
		/// <returns></returns>
		public static DataActorBase CreateDataActor() {
			Settings settings = null;
			DataActorBase retVal = null;
			DataSourceType dbType = DataSourceType.SqlServer;

			settings = new Settings();
			dbType = (DataSourceType) settings.DatabaseType;
			switch (dbType) {
				case DataSourceType.SqlServer:
					retVal = new SqlDataActor(settings.DatabaseConnectString);
				break;
				case DataSourceType.OleDB:
					retVal = new OleDBDataActor(settings.DatabaseConnectString);
				break;
				case DataSourceType.Odbc:
					retVal = new OdbcDataActor(settings.DatabaseConnectString);
				break;
			}

			// Returns null when the stored type matches none of the three known sources.
			return retVal;
		}

		/// <summary>
		/// Method used to test the database connectivity strings loaded in the Settings file
		/// </summary>
		/// <returns></returns>
		public static bool TestConnectivitySettings() {
			DataActorBase actor = null;
			bool retVal = false;

			actor = CreateDataActor();
			if (actor != null) {
				retVal = actor.TestConnectivity();
				// The actor is disposed only after a successful test returns. If TestConnectivity
				// throws, it is not disposed.
				actor.Dispose();
			}

			return retVal;
		}
	}
}
