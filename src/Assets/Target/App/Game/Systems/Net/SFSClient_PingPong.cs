/*
 * Passes the lag value from SmartFox ping-pong events, which start once the lag monitor is enabled
 * on room join, into Statistic.UpdateDelay.
 */
using UnityEngine;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X.Util;
using com.chameleon.moba.data;

namespace Assets.Target.App.Game.Systems.Net
{
    public partial class SFSClient 
    {
        protected void onPingPongMessage( BaseEvent evt )
        {
            int lagValue = (int)evt.Params["lagValue"];

            Statistic.UpdateDelay(lagValue);
        }
    }
}
