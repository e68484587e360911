namespace ProxyManager.DataModel
{
	/// <summary>
	/// TrustedSubject. Objeto destinado a almacenar los datos de los trusted subjects
	/// </summary>
	public class TrustedSubject
	{
		//Propiedades
		public string TrustedSubjectName { get; set; }

		/// <summary>
		/// Stores the given name as is, including null.
		/// </summary>
		public TrustedSubject(string name)
		{
			TrustedSubjectName = name;
		}
	}
}
