using System;
using System.Threading.Tasks;
using Veltelio.UnityWebService.Client;

namespace Veltelio
{
	/// <summary>
	/// Setup project.
	/// </summary>
	public class SetupProject
	{
		/// <summary>
		/// The setup.
		/// </summary>
		protected ProjectModelDto Setup;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="T:Veltelio.SetupProject"/> class.
		/// </summary>
		public SetupProject()
		{
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="T:Veltelio.SetupProject"/> is media downloaded.
		/// </summary>
		/// <value><c>true</c> if is media downloaded; otherwise, <c>false</c>.</value>
		public Boolean IsMediaDownloaded
		{
			// True as soon as any download has succeeded, even when the media list itself is
			// empty.
			get
			{
				if (null != Setup) { return true; }
				return false;
			}
		}

		/// <summary>
		/// Gets the project setup async.
		/// </summary>
		/// <returns>The project setup async.</returns>
		/// <param name="project">Project.</param>
		/// <param name="token">Token.</param>
		/// <param name="completion">Completion.</param>
		public virtual async Task GetProjectSetupAsync(Project project, Token token, Action<ApiException> completion = null)
		{
			if (null == token)
			{
				return;
			}
			WebClient client = ProjectData.WebClient;
			try
			{
				// Setup is replaced only on success; ApiException leaves the previous value in
				// place, and other exceptions propagate.
				Setup = await client.GetProjectSetupAsync(token, project);
				completion?.Invoke(null);
			}
			catch (ApiException err)
			{
				completion?.Invoke(err);
			}
		}

		/// <summary>
		/// Sends the media to server.
		/// </summary>
		/// <returns>The media to server.</returns>
		/// <param name="projectId">Project identifier.</param>
		/// <param name="token">Token.</param>
		/// <param name="completionSuccess">Completion success.</param>
		/// <param name="completionFailure">Completion failure.</param>
		public async Task SendMediaToServer(Guid projectId, Token token, Action completionSuccess = null, Action<ApiException> completionFailure = null)
		{
			try
			{
				// Uploads the whole Setup model, including local edits to MediaDevices; a null
				// Setup is passed as it is.
				await ProjectData.WebClient.UpdateProjectSetupAsync(token, projectId, Setup, true).ConfigureAwait(false);
				completionSuccess?.Invoke();
			}
			catch (ApiException err)
			{
				completionFailure?.Invoke(err);
			}

		}
	}
}
