using System.Threading;

namespace DALLEVIO
{
	/// <summary>
	/// Base class for a background job. Subclasses should poll Stop and return promptly once it is
	/// set.
	/// </summary>
	internal abstract class Task
	{
		private bool _stop;
		private bool _running;
		private Thread _thread;

		// The thread start procedure which needs to be overridden.
		public abstract void ThreadStartProcedure();

		/// <summary>
		/// Registers with TaskManager on the worker thread and always removes itself, even when the
		/// job throws.
		/// </summary>
		private void StartProcedure()
		{			
			//Register this task
			TaskManager.Instance.Add( this );
			
			try
			{
				ThreadStartProcedure();
			}
			finally
			{
				_running = false;
				
				TaskManager.Instance.Remove( this );
			}
		}

		/// <summary>
		/// Default Constructor
		/// </summary>
		protected Task()
		{
			_stop	=	false;
			_running =	false;
		}

		/// <summary>
		/// Set by BeginStop. The flag is not volatile, so loops should not cache it.
		/// </summary>
		protected bool Stop 
		{ 
			get { return _stop; } 
		}
		
		/// <summary>
		/// Start the thread to execute the job in the background
		/// </summary>		
		public void Start()
		{            
			_thread					=	new Thread( new ThreadStart( this.StartProcedure ) );
			// Running is set before the thread starts, so it reads true right after Start returns.
			_thread.Priority		=	ThreadPriority.BelowNormal;

			_running				=	true;

			_thread.Start();
		}

		/// <summary>
		/// Stop the job
		/// </summary>
		public void BeginStop()
		{            
			// Only requests a stop. It does not wait or abort; check Running to see when the job
			// has ended.
			_stop					=	true;
		}

		/// <summary>
		/// Get the load thread status. True if running
		/// </summary>
		public bool Running
		{
			get
			{
				return _running;
			}
		}
	}
}
