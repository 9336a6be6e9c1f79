using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Network.Tcp.API;
using Assets.Scripts.Network.Tcp.API.ApiMethod;
using Assets.Scripts.Network.Tcp.Data;
using Assets.Scripts.Network.Tcp.Factory;
using Assets.Scripts.Network.Tcp.Socket;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Roommate;
using Assets.Scripts.UI.Room;
using Assets.Scripts.Util;
using Common;
using UniRx;
using UnityEngine;
using Protocol = Common.Protocol;

namespace Assets.Scripts.Login
{
    public class TableConnectSystem
    {

    }
}
