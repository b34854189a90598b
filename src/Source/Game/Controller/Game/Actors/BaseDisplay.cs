/*
 * Holds the render-side state of a game object and batches changes to it. The setters for
 * position, move and face direction and move state only set bits in a dirty mask. Each render
 * frame, TickRenderFrame runs the subclass tick and then PostPropertyUpdate, which hands the
 * collected mask to OnPropertyChanged and clears it. Initialize asks the subclass to build Root,
 * puts a capsule primitive in its place if that fails, then collects renderers and runs the
 * post-initialize hook. Relese undoes this by destroying the per-renderer material instances and
 * Root.
 */
using System;
using UnityEngine;

namespace chameleon.sync.controllers.game.actors
{
    // 对象表现层
    public class BaseDisplay
    {
        //
        // property
        //
        private PropertyType m_PropertyDirtyFlag = PropertyType.All;
        /// <summary>
        /// Backing fields for the tracked properties, written only through the setters so each
        /// change also marks its dirty bit. The mask declared above starts as All (-1), so the
        /// first PostPropertyUpdate reports every property, even ones never assigned, and
        /// subclasses apply their initial state once.
        /// </summary>
        private Vector3      m_Position;
        private Vector2      m_MoveForward;
        private Vector2      m_FaceForward;
        private bool         m_MoveActived;


        //
        // property
        //

        public GameObject Root         { get; protected set; }                                  // 可视化对象根渲染节点
        /// <summary>
        /// Filled by FindRenderers during Initialize from whichever Root exists at that point; set
        /// back to null by Relese.
        /// </summary>
        public Renderer[] Renderers    { get; protected set; }                                  // 渲染组件数组
        public bool       IsInitialized{ get; private set; }                                    // 是否已经初始化成功                                   
        public Vector3    Position     // 世界位置
        {
            get { return m_Position; }
            set
            {
                // Unity's vector inequality is approximate, so a value equal to the current one,
                // or within about 1e-5 of it, marks nothing and costs no transform write later.
                if (m_Position != value)
                {
                    m_Position             = value;
                    m_PropertyDirtyFlag   |= PropertyType.Position;
                }
            }
        }
        public Vector2    MoveForward  // 移动朝向
        {
            get { return m_MoveForward; }
            set
            {
                if (m_MoveForward != value)
                {
                    m_MoveForward        = value;
                    m_PropertyDirtyFlag |= PropertyType.MoveForward;
                }
            }
        }
        public Vector2    FaceForward  // 面朝方向
        {
            get { return m_FaceForward; }
            set
            {
                if (m_FaceForward != value)
                {
                    m_FaceForward       = value;
                    m_PropertyDirtyFlag |= PropertyType.FaceForward;
                }
            }
        }
        public bool       MoveActived  // 是否设置处于移动状态
        {
            get { return m_MoveActived; }
            set
            {
                if (m_MoveActived != value)
                {
                    m_MoveActived        = value;
                    m_PropertyDirtyFlag |= PropertyType.MoveActived;
                }
            }
        }

        /// <summary>
        /// Lets callers force a property to be re-applied on the next PostPropertyUpdate without
        /// changing its value, or drop a pending one. For example, clearing Position from a mask of
        /// Position|MoveForward (3) leaves MoveForward (2).
        /// </summary>
        public void AppendDirtyFlag(PropertyType flag) { m_PropertyDirtyFlag |=  flag; }
        public void ClearDirtyFlag(PropertyType flag)  { m_PropertyDirtyFlag &= ~flag; }

        /// <summary>
        /// Delivers every change since the previous call in a single OnPropertyChanged call. The
        /// mask is reset even when nothing was dirty, so each change is reported only once.
        /// </summary>
        public void PostPropertyUpdate()
        {
            if (PropertyType.None != m_PropertyDirtyFlag)
            {
                OnPropertyChanged(m_PropertyDirtyFlag);
            }

            // 清空
            m_PropertyDirtyFlag = PropertyType.None;
        }

        /// <summary>
        /// Written only by AssignLayer(int), so it stays 0 until a layer is assigned.
        /// </summary>
        public  int LayerID    { get; private set; }
        
        private void FindRenderers()
        {
            if (null == Root)
            {
                return;
            }
            // This GetComponentsInChildren overload includes Root itself but skips inactive
            // descendants. A null Root leaves Renderers unchanged.
            Renderers = Root.transform.GetComponentsInChildren<Renderer>();
        }

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        // lifecycle
        public bool Initialize()
        {
            // 内部初始化
            IsInitialized = OnInitialize();
            // A failed load still leaves something visible on screen, while IsInitialized stays
            // false so subclasses and callers can tell the placeholder apart from a real model.
            if (!IsInitialized)
            {
                // 如果表现层没有加载成功，则默认提供一个提示显示效果
                Root = GameObject.CreatePrimitive(PrimitiveType.Capsule);
            }

            // Runs after the capsule fallback so Renderers matches the final Root. It also runs
            // before OnPostInitialize, so subclass hooks such as colour-scheme handlers can
            // iterate Renderers.
            FindRenderers();

            OnPostInitialize();

            return IsInitialized;
        }

        public void Relese()
        {
            // Subclass cleanup runs first, while Root and Renderers still exist. The material
            // instances are then destroyed one by one, because copies created by reading
            // Renderer.materials are not freed along with the GameObject.
            OnRelese();

            // save to destroy materials
            if (null != Renderers)
            {
                foreach (var target in Renderers)
                {
                    if (null != target)
                    {
                        foreach (var item in target.materials)
                        {
                            if (null != item)
                            {
                                UnityEngine.Object.Destroy(item);
                            }
                        }
                    }
                }
            }
            Renderers = null;

            // save to destroy prefab
            if (null != Root)
            {
                UnityEngine.Object.Destroy(Root);
                Root = null;
            }
        }

        public void TickRenderFrame(float deltaTime)
        {
            // Order matters: the subclass tick may change properties, and the post tick
            // (PostPropertyUpdate by default) then applies them in the same frame.
            OnTickRenderFrame(deltaTime);
            OnPostTickRenderFrame(deltaTime);

        }

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        // utilities
        private void TrySetLayer(Transform root, int layer)
        {
            if (null == root)
            {
                return;
            }
            // Enumerating a Transform yields its direct children, so this recursion reaches every
            // descendant, active or not.
            root.gameObject.layer = layer;
            foreach (Transform item in root)
            {
                TrySetLayer(item, layer);
            }
        }

        public void AssignLayer(int layerId)
        {
            // Root must exist before this is called. The whole hierarchy is moved first, then the
            // id is stored and the layer's name is passed to OnAssignLayer.
            TrySetLayer(Root.transform, layerId);
            LayerID = layerId;
            var layer = LayerMask.LayerToName(layerId);
            OnAssignLayer(layer);
        }

        public void AssignLayer(string layerName)
        {
            var layerId = LayerMask.NameToLayer(layerName);
            // NameToLayer returns -1 for an unknown name, so such a name leaves the layer
            // unchanged.
            if (0 <= layerId )
            {
                AssignLayer(layerId);
            }
        }

        private DisplayColorSchema m_DisplayColorSchema;
        public  DisplayColorSchema DisplayColorSchema
        {
            get { return m_DisplayColorSchema; }
            set
            {
                // Assigning the same instance does nothing. Null is stored but never passed to
                // OnChangeDisplayColorSchema, so the colours already applied stay as they are.
                if (m_DisplayColorSchema == value)
                {
                    return;
                }
                m_DisplayColorSchema = value;
                if (null == m_DisplayColorSchema)
                {
                    return;
                }
                OnChangeDisplayColorSchema(m_DisplayColorSchema);
            }
        }

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        // inherit methods
        protected virtual bool OnInitialize()                     { return true; }
        protected virtual void OnPostInitialize()                 { }
        protected virtual void OnRelese()                         { }
        protected virtual void OnTickRenderFrame(float deltaTime) { }

        /// <summary>
        /// Overrides that still call base get dirty properties applied at the end of every render
        /// frame.
        /// </summary>
        protected virtual void OnPostTickRenderFrame(float deltaTime)
        {
            this.PostPropertyUpdate();
        }

        protected virtual void OnPropertyChanged(PropertyType flag)
        {
            if (  flag.HasFlag(PropertyType.Position)  // set the world position
               && null != Root 
               )
            {
                Root.transform.position = Position;
            }
        }
        protected virtual void OnAssignLayer(string layer) { }
        
        protected virtual void OnChangeDisplayColorSchema(DisplayColorSchema schema) { }

        /// <summary>
        /// Depth-first, pre-order search with an exact, case-sensitive match: the root is tested
        /// before its children, and the first match in child order wins.
        /// </summary>
        public static Transform TryFindChildByName(Transform root, string name)
        {
            if (null == root)
            {
                return null;
            }
            if (name == root.name)
            {
                return root;
            }
            Transform resul;
            foreach (Transform child in root)
            {
                resul = TryFindChildByName(child, name);
                if (null != resul)
                {
                    return resul;
                }
            }
            return null;
        }

        /// <summary>
        /// Bits for the dirty mask. All is -1, so every bit is set and HasFlag is true for each
        /// member.
        /// </summary>
        [Flags]
        public enum PropertyType : int
        {
            None        = 0,
            Position    = 1,
            MoveForward = 2,
            FaceForward = 4,
            MoveActived = 8,
            All         = -1,
        }
    }
}
