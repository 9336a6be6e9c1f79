using UnityEngine;
using UnityEngine.UI;

public class ShowFPS : MonoBehaviour
{
    public Text _labelFPS;

    private float _fps;

    private float _lastUpdate = 0; // The time we last updated the text display

    /// <summary>
    /// On the first frame _lastUpdate is 0, so the first reading covers the time since startup. If
    /// two updates see the same real time, the division yields Infinity.
    /// </summary>
    void Update()
    {
        // 아래는 마지막 업데이트 이후 현재까지 걸린 시간.
        float timeSinceLast = Time.realtimeSinceStartup - _lastUpdate;

        _fps = 1.0f / (timeSinceLast);

        // 이번 프레임대의 마무리 처리는 이렇게 한다.
        _lastUpdate = Time.realtimeSinceStartup;


        // 계산한 FPS를 표시
        if (_labelFPS != null)
        {
            _labelFPS.text = _fps.ToString();
        }
    }
}
