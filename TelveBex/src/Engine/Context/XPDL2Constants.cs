/*
 * Writes ten shared base IDs (start, end, task, sub-process, pool, lane, OR, AND, complex,
 * association) with the same strings AdobeConstants assigns to them. It leaves all other base
 * fields, _ANNOTATION_ID included, as an earlier vendor set them.
 */
using System.Windows.Forms;
using Visio = Microsoft.Office.Interop.Visio;
using TelveBex;

namespace TelveBex.Engine.Context
{
	public class XPDL2Constants : Constants
	{
		protected override void Initialize()
		{
			Constants._START_EVENT_ID = "3c147c86-2bc7-4f61-9dce-a4aa977ee5ec";
			Constants._END_EVENT_ID = "3c773995-0b94-4ae2-918c-be85213c8d41";
			Constants._TASK_ID = "2e891a2b-53ff-4ee9-b579-d553ab6d7386";
			Constants._SUB_PROCESS_ID = "ce113f8f-730e-4df2-9f55-b7019e430959";
			Constants._POOL_ID = "7d19e9e3-3a52-481d-99e6-cea3937d4ce7";
			Constants._LANE_ID = "abda8e5d-a287-4fd1-856d-b7b8ca47abe8";
			
			Constants._OR_ID = "e9fa3e17-faad-4062-a037-1c0cbcd90a5c";
			Constants._AND_ID = "3a16f823-11d2-4432-8e9f-3211765d6fef";
			Constants._COMPLEX_ID = "d73a52ec-74a6-42b6-ab41-c5720f2e8443";
			Constants._ASSOCIATION_ID = "82f2e976-bb6a-466b-8f49-664915cd0cf6";

		}
	}
}
