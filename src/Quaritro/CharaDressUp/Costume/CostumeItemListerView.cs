/*
 * Shows costumes in a recycling scroll list with a toggle that filters to acquired costumes only.
 * Initialize keeps the full list, resets the toggle indicator to off, shows every entry and
 * rebinds the toggle button. Null or empty input only sends an error report and returns, leaving
 * earlier data and listeners unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Quaritro.Model;
using Quaritro.CharaDressUp;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.CharaDressUp.Costume {
  public class CostumeItemListerView : RALDATOR.UI.RecycleScrollItemLister<CostumeItemCell, CostumeItemCell.CostumeDto> {
    [SerializeField] Button _acquiredOnlyBtn;          //獲得済みのみボタン
    [SerializeField] GameObject _acquiredOnlyActive;   //有効になった場合のTrue、初期はFalse

    [SerializeField] GameObject pnListIsEmpty;

    List<CostumeItemCell.CostumeDto> _dataList;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="dataList"></param>
    public void Initialize(List<CostumeItemCell.CostumeDto> dataList) {
      // データが空？
      if (dataList == null || dataList.Count == 0) {
        ErrorReportApi.SendClientErrorReport("costume list is empty, so could not show scroll.");
        return;
      }
      
      _dataList = dataList;
      
      _acquiredOnlyActive.SetActive(false);

      base.SetItemList(_dataList);

      // 獲得済みのみボタン
      _acquiredOnlyBtn.onClick.RemoveAllListeners();
      _acquiredOnlyBtn.onClick.AddListener(() => {
        // The indicator's active state is the only toggle state. Each tap flips it and shows
        // either the filtered copy or the full original list.
        bool isAcquiredOnly = !_acquiredOnlyActive.activeSelf;
        _acquiredOnlyActive.SetActive(isAcquiredOnly);
        List<CostumeItemCell.CostumeDto> list = isAcquiredOnly ? _dataList.Where(d => d.isAcquired).ToList() : _dataList;
        SetItemList(list);
      });
    }

    protected override void OnCreateCell(CostumeItemCell itemCell) {
    }
  }
}
