/*
 * Declares TableConnectSystem, an empty class in the Login namespace with no fields, methods or
 * state.
 */
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Network.Tcp.Socket;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Login
{
    public class TableConnectSystem
    {

    }
}
