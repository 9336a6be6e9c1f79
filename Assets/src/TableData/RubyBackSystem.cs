using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;

namespace Assets.TableData
{
    /// <summary>
    /// The ruby-back gauge at the table, shown while the hero is seated. FinalAwardObject marks a
    /// hero who has reached the final award.
    /// </summary>
    public class RubyBackSystem : MonoBehaviour
    {
        public TextExtension GaugeText;
        public GameObject FinalAwardObject;

        private CompositeDisposable _disposable;

        public void SetData(TablePlayerViewModel localPlayerViewModel, TableViewModel tableViewModel)
        {
            if (localPlayerViewModel == null)
                return;

            _disposable = new CompositeDisposable();
            gameObject.SetActive(true);
            tableViewModel.RubyBackGauge
                .Subscribe(gauge => GaugeText.text = gauge.ToString())
                .AddTo(_disposable);
            localPlayerViewModel.IsRubyBackFinalAward
                .Subscribe(FinalAwardObject.SetActive)
                .AddTo(_disposable);
        }

        public void Dispose()
        {
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
            gameObject.SetActive(false);
        }
    }
}
