/*
 * PlayAni only sets a flag that Update checks each frame, and the start and end points are not
 * kept.
 */
using UnityEngine;

public class PlayMotion : MonoBehaviour
{
    [SerializeField]
    private Transform _targetTrans;

    public float timer = 0f;
    private bool _playAni = false;
    public void PlayAni(Vector3 start, Vector3 end)
    {
        _playAni = true;
    }

    void Update()
    {
        if (_playAni)
        {
        }
    }
}
