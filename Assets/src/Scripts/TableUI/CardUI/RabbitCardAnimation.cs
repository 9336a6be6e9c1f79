/*
 * Slides a card right through precomputed x stops while driving its Animator state. SetTargetPos
 * builds the stops. SetAniState with isMoving restarts a per-frame coroutine that raises ShowCard
 * and ends in E_END at the last stop. OnEnable resets the stop counter, so SetTargetPos must come
 * before each move.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using UnityEngine.UI;

namespace Assets.Scripts.TableUI.CardUI
{
    public class RabbitCardAnimation : MonoBehaviour
    {
        public Animator BackAni;
        public Button BackButton;
        public float MoveSpeed;
        private float[] _targetXpos;
        private int _count;
        private bool _isHoledemStateTurn;
        public BoolReactiveProperty ShowCard = new BoolReactiveProperty(false);

        void OnEnable()
        {
            SetAniState(RabbitCardAniState.E_IDLE);
            BackButton.enabled = true;
            _count = 0;
        }

        public void SetAniState(RabbitCardAniState state, bool isMoving = false)
        {
            BackAni.SetInteger("State", (int)state);
            if (isMoving)
            {
                // Stopping by name first keeps a single movement chain running.
                StopCoroutine("RabbitCardMovingCoroutine");
                StartCoroutine("RabbitCardMovingCoroutine");
            }
        }

        IEnumerator RabbitCardMovingCoroutine()
        {
            yield return null;

            // Each pass moves by MoveSpeed scaled by frame time, then starts a new coroutine for
            // the next frame.
            transform.Translate(Vector3.right * MoveSpeed * Time.deltaTime);

            if (transform.localPosition.x < _targetXpos[_count])
                StartCoroutine("RabbitCardMovingCoroutine");
            else
            {
                _count++;

                if (!_isHoledemStateTurn)
                    ShowCard.Value = true;

                if (_count >= _targetXpos.Length)
                {
                    // Snaps x to the last stop so a frame's overshoot doesn't remain.
                    transform.localPosition = new Vector3(_targetXpos[_targetXpos.Length - 1], transform.localPosition.y, transform.localPosition.z);
                    SetAniState(RabbitCardAniState.E_END);
                }
                else
                    StartCoroutine("RabbitCardMovingCoroutine");
            }
        }

        public void SetTargetPos(float betweenSize, int movingCount)
        {
            // With no moves, the only stop is the current x, which the first step passes, so the
            // card snaps back and ends without raising ShowCard.
            if (movingCount == 0)
            {
                _targetXpos = new float[1];
                _targetXpos[0] = transform.localPosition.x;
                _isHoledemStateTurn = true;
                return;
            }
            else
            {
                _isHoledemStateTurn = false;
            }

            _targetXpos = new float[movingCount];
            for (int i = 0; i < _targetXpos.Length; i++)
            {                
                // For example, x 0, betweenSize 100 and movingCount 3 give stops at 100, 200 and
                // 300.
                _targetXpos[i] = transform.localPosition.x + betweenSize * (i + 1);
            }
        }

        public void DisableButton()
        {
            BackButton.enabled = false;
        }
    }
}
