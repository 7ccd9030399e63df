namespace BradeNor.Data
{
	/// <summary>Manages all data-access requests against an OLE DB data source.</summary>
	public sealed class OleDBDataActor : DataActorBase
	{
		/// <summary>Creates a new instance of the OLE DB Data Actor class.</summary>
		public OleDBDataActor() : base(new OleDBDataProvider())
		{
		}

		/// <summary>Creates a new instance of the OLE DB Data Actor class using the specified connection string.</summary>
		/// <param name="connectionString">The connection string to use.</param>
		public OleDBDataActor(string connectionString) : base(new OleDBDataProvider(), connectionString)
		{
		}
	}
}
