using System.Text;

namespace DALLEVIO
{
	/// <summary>
	/// Singleton wrapper over the assembly's "MelriZa.Client.MSP.Messages" resources.
	/// </summary>
	class ResourceManager
	{
		private System.Resources.ResourceManager _resourceMan;
		private System.Globalization.CultureInfo resourceCulture;
		
		private ResourceManager()
		{
			_resourceMan	=	new global::System.Resources.ResourceManager("MelriZa.Client.MSP.Messages", typeof( ResourceManager ).Assembly);
		}
		
		private static ResourceManager _instance =	null;

		/// <summary>
		///   Looks up the localized string for the given resource name, or returns the name itself when none is found.
		/// </summary>
		public string this[string resourceName]
		{
			get
			{
				string lResource	=	_resourceMan.GetString( resourceName );

				// A missing resource falls back to the key, so callers always get a non-null
				// string for a non-null name.
				if( lResource == null )
					return resourceName;
				else
					return lResource;
			}
		}

		public static ResourceManager Instance
		{
			get 
			{ 
				// Locks a shared Type object around lazy creation. Without try/finally, an
				// exception in the constructor would leave the lock held.
				System.Threading.Monitor.Enter( typeof( global::System.Resources.ResourceManager ) );

				if( _instance == null )
					_instance =	new ResourceManager();

				System.Threading.Monitor.Exit( typeof( global::System.Resources.ResourceManager ) );

				return _instance; 
			}
		}
	}
}
