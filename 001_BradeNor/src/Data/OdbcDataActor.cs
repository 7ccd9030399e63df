namespace BradeNor.Data {
	/// <summary>
	/// <c>OdbcDataActor</c> is the main data actor instance for remote database calls in ISO or Open Databse Connectivity format.
	/// </summary>
	public sealed class OdbcDataActor: DataActorBase {

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <c>OdbcDataActor</c> class.
		/// </summary>
		public OdbcDataActor(): base(new OdbcDataProvider()) {
		}


		/// <summary>
		/// Creates a new instance of the OdbcDataActor class.
		/// </summary>
		public OdbcDataActor(string connectionString): base(new OdbcDataProvider(),connectionString) {
		}

		#endregion
	}
}
