/*
 * Pins a UI element to a point in the 3D world by projecting it through a camera each frame. Begin
 * attaches the component, and Init fills in the element, camera and canvas references. The setters
 * change the followed point or the auto-hide flag, then recalibrate at once. Calibrate turns the
 * world point into an anchored position, then hides or shows the element through its CanvasGroup
 * alpha.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace SYLELIX{
    public class UIPositioner : MonoBehaviour {
        [SerializeField, HideInInspector] RectTransform canvasRect;
        [SerializeField, HideInInspector] Camera cam;        
        [SerializeField, HideInInspector] RectTransform rt;
        [SerializeField] Transform target;
        [SerializeField] Vector3 offset;
        private Vector3 position;
        private Vector3 viewport;

        [SerializeField, HideInInspector] CanvasGroup _cg;

        /// <summary>
        /// The CanvasGroup is added on first use, and its alpha at that moment is saved as the
        /// value to restore on the first show.
        /// </summary>
        CanvasGroup cg {
            get {
                if(_cg == null){
                    _cg = Util.GetOrAddComponent<CanvasGroup>(gameObject);
                    cg_alpha = _cg.alpha;
                }
                return _cg;
            }
        }

        [SerializeField] bool hideWhenTargetInactive = false;
        float cg_alpha;
        bool isVisible = true;

        public UIPositioner SetAutoHide ( bool doHide ) {
            this.hideWhenTargetInactive = doHide;
            Calibrate();
            return this;
        }
        public UIPositioner SetTarget ( Transform target ) {
            this.target = target;
            Calibrate();
            return this;
        }

        public UIPositioner SetOffset ( Vector3 offset ) {
            this.offset = offset;
            Calibrate();
            return this;
        }

        /// <summary>
        /// Clearing target makes Calibrate use this fixed point instead; the offset still applies.
        /// </summary>
        public UIPositioner SetPosition ( Vector3 worldPosition ) {
            this.target = null;
            this.position = worldPosition;
            Calibrate();
            return this;
        }

        /// <summary>
        /// The viewport value runs from 0 to 1 and is shifted by 0.5. For example, x 0.75 on a
        /// 1920-wide canvas gives anchored x 480. The viewport is also stored for IsInViewport, so
        /// this must run before CalibrateIsVisible.
        /// </summary>
        void CalibratePosition ( RectTransform rectTransform, Vector3 worldPosition ){
            viewport = cam.WorldToViewportPoint(worldPosition);
            rectTransform.anchoredPosition = new Vector2(
                (viewport.x - 0.5f) * canvasRect.sizeDelta.x,
                (viewport.y - 0.5f) * canvasRect.sizeDelta.y
            );
        }

        bool IsTargetActive(){
            return hideWhenTargetInactive ?
                target != null && target.gameObject.activeInHierarchy : true;
        }

        /// <summary>
        /// z is the depth along the camera's forward axis; zero or less means the point is behind
        /// the camera.
        /// </summary>
        bool IsInViewport(){
            return viewport.z > 0;
        }

        void CalibrateIsVisible() {
            bool visible = IsInViewport() && IsTargetActive();
            // Alpha only changes when visibility flips, so a hide saves the current alpha once and
            // the matching show restores it.
            if(isVisible != visible){
                isVisible = visible;
                if(isVisible){
                    cg.alpha = cg_alpha;
                }else{
                    cg_alpha = cg.alpha;
                    cg.alpha = 0f;
                }
            }
        }

        void Calibrate () {
            // Nothing happens until rt is set by Begin or Init.
            if ( rt != null ) {
                if ( target != null ) 
                    CalibratePosition(rt, target.position + offset);
                else
                    CalibratePosition(rt, position + offset);
                CalibrateIsVisible();
            }
        }

        void LateUpdate () => Calibrate();

        void OnDrawGizmos () {
            // Outside play mode this runs during gizmo drawing, so the element is also placed in
            // the editor.
            if ( !Application.isPlaying ) {
                Init();
                Calibrate();
            }
        }

        public static UIPositioner Begin(RectTransform rt, Transform target = null ) {
            UIPositioner positioner = Util.GetOrAddComponent<UIPositioner>(rt.gameObject);
            positioner.rt = rt;
            positioner.Init();
            if ( target != null ) {
                positioner.SetTarget( target );
            }
            return positioner;
        }

        /// <summary>
        /// Only missing references are filled. The camera is Camera.main, and canvasRect comes from
        /// UI.Canvas.
        /// </summary>
        protected void Init () {
            if ( rt == null ) {
                rt = GetComponent<RectTransform>();
            }
            if ( cam == null ) {
                cam = Camera.main;
            }
            if ( canvasRect == null ) {
                canvasRect = UI.Canvas.GetComponent<RectTransform>();
            }
        }
    }
}
