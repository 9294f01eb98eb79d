// Response of DELETE /user/api/user.
using Newtonsoft.Json;

namespace BeldaRo.Data.User.DeleteUserResponse
{
    public class DeleteUserResponse
    {
        /// <summary>
        /// Bound to the key result; a response without it leaves false.
        /// </summary>
        [JsonProperty("result")]
        public bool Result { get; set; }
    }
}
