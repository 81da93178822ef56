/*
 * Requests the revival fes list for one display year.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using RALDATOR.UI;
using Quaritro.Common;

namespace Quaritro.RevivalList {
    public class RevivalListApi : AbstractApi {
        public override string ApiName { get { return "revivalfes/list"; } }
        public override string DummyJsonFileName { get { return base.DummyJsonFileName; } }

        public RevivalListApi(int display_year) : base() {
            // Sent as a post parameter named display_year.
            AddPostParameter(new { display_year = display_year });
        }
    }
}
