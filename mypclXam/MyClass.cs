using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace mypclXam
{
    public class MyClass
    {
        static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Asks the server where the app goes next: one GET with every value as a query parameter;
        /// the answer is the body, trimmed. A failed request or an error status faults the task.
        /// </summary>
        public async Task<string> checkandgo(bool isad, string endp, string pkgn, string deviceid, string path, string vertical)
        {
            string query = "?isad=" + isad + "&endp=" + Uri.EscapeDataString(endp) + "&pkgn=" + Uri.EscapeDataString(pkgn)
                + "&deviceid=" + Uri.EscapeDataString(deviceid) + "&path=" + Uri.EscapeDataString(path)
                + "&vertical=" + Uri.EscapeDataString(vertical);
            string answer = await client.GetStringAsync("https://" + path + ".cloudfront.net/" + endp + query);
            return answer.Trim();
        }
    }
}
