using System;

using Newtonsoft.Json;

namespace ClientStub_CSharp.com.lanmeno.rest.wjip.common
{
    /// <summary>
    /// Asks the WJIP server whether it is running (runningState 1).
    /// </summary>
    public class StateAPI : BaseRestAPI
    {
        public int runningState = -1;

        public StateAPI(String url) :
            base(url, "rest/v1/common/state")
        {
        }

        public override RestResult handleResponse(string responseJson)
        {
            return JsonConvert.DeserializeObject<RestResult<StateAPI>>(responseJson);
        }

        override public void handleResult(RestResult result)
        {
            RestResult<StateAPI> rResult = (RestResult<StateAPI>)result;
            this.runningState = rResult.response.runningState;
        }
    }
}
