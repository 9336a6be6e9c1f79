/*
 * Groups an open game table with its list item mediator and subscription container.
 */
using Assets.Scripts.UI.Popup.GameTable;
using UniRx;

namespace Assets.Scripts.UI.Popup
{
	internal class OpenedTableInfo
	{
		public Assets.TableData.ClientGameTable Table;

		public OpenedTableItemMediator Item;

		public CompositeDisposable Disposable;
	}
}
