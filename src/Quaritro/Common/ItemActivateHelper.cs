/*
 * Runs item activation as a Unity coroutine: ExecuteItemActivate yields on ConnectAndWait, which
 * posts the item id, cost_count as count and target_id to ItemActivateApi and waits for its reply.
 */
using System.Collections;

namespace Quaritro.Common
{
	public class ItemActivateHelper
	{
		public static IEnumerator ExecuteItemActivate(ActivatePopupInfo info, System.Action<ItemActivateDto> onComplete)
		{
			var isSuccess = false;
			var activateDto = new ItemActivateDto();

			yield return ConnectAndWait(info, (bool suc, ItemActivateDto dto) =>
			{
				isSuccess = suc;
				activateDto = dto;
			});

			// On failure onComplete is never invoked, so a caller that relies on it alone gets no
			// signal.
			if (!isSuccess)
			{
				yield break;
			}

			onComplete?.Invoke(activateDto);
		}

		private static IEnumerator ConnectAndWait(ActivatePopupInfo info, System.Action<bool, ItemActivateDto> callback)
		{
			var isSuccess = false;
			var activateDto = new ItemActivateDto();

			var api = new ItemActivateApi();
			api.AddPostParameter(new
			{
				m_item_id = info.m_item_id,
				count = info.cost_count,
				target_id = info.target_id,
			});
			yield return api.ConnectAndWait((bool suc, ItemActivateDto dto) =>
			{
				isSuccess = suc;
				activateDto = dto;
			});

			if (!isSuccess)
				yield break;

			callback?.Invoke(isSuccess, activateDto);
		}
	}
}
