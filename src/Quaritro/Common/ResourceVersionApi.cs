/*
 * Declares two API requests, for the resource/update and resource/init endpoints, and a data
 * object with fields for a resource update: files to download and their total size, files to
 * flush, the new resource version, a flush date and a client master token.
 */
using System.Collections.Generic;

namespace Quaritro.Common
{
    /// <summary>
    /// リソースバージョン更新API
    /// </summary>
    public class ResourceUpdateApi : AbstractApi
    {
        public override string ApiName { get { return "resource/update"; } }

        public ResourceUpdateApi(int resource_version, string last_flush_date) : base()
        {
        }
    }

    /// <summary>
    /// リソースバージョン初期化API
    /// </summary>
    public class ResourceInitApi : AbstractApi
    {
        public override string ApiName { get { return "resource/init"; } }

        public ResourceInitApi() : base()
        {
        }
    }

    /// <summary>
    /// Only the field names and types are set here. A class with this shape can be filled from data
    /// whose keys match the names exactly.
    /// </summary>
    public class ResourceUpdateDto : BaseDto
    {
        public List<string> download_list { get; set; }
        public int download_size_amount { get; set; }
        public List<string> flush_list { get; set; }
        public int resource_version { get; set; }
        public string flush_date { get; set; }
        public string client_master_token { get; set; }
    }
}
