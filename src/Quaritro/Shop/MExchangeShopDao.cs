/*
 * Supplies the query that reads m_exchange_shop master rows whose del_flag is not 1.
 */
using Quaritro.Model;
using Quaritro.Shop;

namespace Quaritro.Shop {
  public class MExchangeShopDao : MasterDBSqliteDao {
	protected override string Query {
	  get {
		return @"
					SELECT * FROM `m_exchange_shop` WHERE `del_flag` != 1;";
	  }
	}
  }
}
