/*
 * Holds per-player session data. SessionSystem, a BaseSystem built with the SystemManager, creates
 * one UserSession and one BattleSession and exposes them read-only. UserSession keeps profile
 * values plus dictionaries of UserMap and UserRole records, whose setters are internal, so only
 * code in this assembly can fill them.
 */
using SC.App;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Target.App.Game.Systems.Session
{

    class BattleSession
    {
        public BattleSession()
        {
        }
    }
    public class UserSession
    {
        public class UserMap
        {
            public UserMap()
            {

            }
            public int Uid { get; internal set; }
            public Int16 Pos { get; internal set; }
            public int Mapid { get; internal set; }
            public double EndTime { get; internal set; }
            public float MaxScore { get; internal set; }
            public float Score { get; internal set; }

        }
        public class UserRole
        {
            public UserRole()
            {

            }
            public int Id { get; internal set; }
            public int Uid { get; internal set; }
            public int Roleid { get; internal set; }
            public int AttackLevel { get; internal set; }
            public int LifeLevel { get; internal set; }
            public int PowerLevel { get; internal set; }
            public double CreateTime { get; internal set; }
            public double UpdateTime { get; internal set; }
        }
        public long UserID
        {
            set;
            get;
        }
        public string Nickname
        {
            set;
            get;
        }
        public int TutorialStage
        {
            set;
            get;
        }
        public long Points
        {
            set;
            get;
        }
        public long Regtime
        {
            set;
            get;
        }
        public float Score
        {
            set;
            get;
        }
        public float Rainbow
        {
            set;
            get;
        }
        /// <summary>
        /// Both dictionaries are public fields and mutable, so any holder of the session can add,
        /// replace or remove entries.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, UserMap> UserMaps = new Dictionary<int, UserMap>();
        public System.Collections.Generic.Dictionary<int, UserRole> UserRoles = new System.Collections.Generic.Dictionary<int, UserRole>();

        /// <summary>
        /// Scans UserRoles values one by one and compares Roleid instead of using the dictionary
        /// key. It returns the first match in enumeration order, or null when none matches or the
        /// dictionary is empty; for example, with roles whose Roleid is 3 and 7, asking for 7
        /// returns the second record.
        /// </summary>
        public UserRole GetUserRole(int roleid)
        {
            foreach(var role in UserRoles.Values)
            {
                if(role.Roleid == roleid)
                {
                    return role;
                }
            }
            return null;
        }
    }
    class SessionSystem : BaseSystem
    {
        /// <summary>
        /// Assigned only in the constructor, so User and Battle return the same instances for the
        /// whole lifetime of the system.
        /// </summary>
        UserSession mUser;
        BattleSession mBattle;

        public SessionSystem(SystemManager systemMgr) : base(systemMgr)
        {
            mUser = new UserSession();
            mBattle = new BattleSession();
        }

        public UserSession User
        {
            get
            {
                return mUser;
            }
        }
        public BattleSession Battle
        {
            get
            {
                return mBattle;
            }
        }

    }
}
