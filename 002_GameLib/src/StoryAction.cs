/*
 * Base story step. Enter runs the camera-state hook and then raises onEnterComplete. Subclasses
 * override setData, Enter, the cache-path queries and Length, and call actionCompleteCallBack to
 * raise onActionComplete. SetGoto records a start offset and a play flag that subclasses read on
 * their next Enter.
 */
namespace GameLib
{
    using HonorCore.Misc;
    public class StoryAction
    {
        /// <summary>
        /// Raised only by actionCompleteCallBack, which subclasses call when their action ends.
        /// </summary>
        public CallBack<StoryAction> onActionComplete;
        public CallBack<StoryAction> onEnterComplete;
        /// <summary>
        /// 进入当前步骤
        /// </summary>
        public virtual void Enter(){
            EnterAction();
        }

        /// <summary>
        /// 进入动作
        /// </summary>
        private void EnterAction()
        {
            // 设置镜头状态 
            SetStoryCameraState();
            // Runs after the camera hook, so listeners see the camera state already applied.
            if (onEnterComplete !=null)
            {
                onEnterComplete(this);
            }
        }

        //设置镜头状态
        protected virtual void SetStoryCameraState()
        {
        }

        /// <summary>
        /// 离开当前步骤
        /// </summary>
        public virtual void Exit(){
        }
        /// <summary>
        /// 执行当前步骤
        /// </summary>
        public virtual  void Excute()
        {
        }
        /// <summary>
        /// 获取当前步骤所产生出来的物件，包含{uimodel,动作,特效等非场景物件}，用于物件预加载
        /// </summary>
        public virtual string[] getGameObjCaChePath()
        {
            // Null by default, meaning the step has nothing to preload.
            return null;
        }

        /// <summary>
        /// 获取当前步骤所产生出来的物件，场景加载
        /// </summary>
        public virtual string[] getScenceCaChePath()
        {
            return null;
        }

        public virtual void setData(StorySample sample)
        {
        }

        /// <summary>
        /// 动作完毕回调
        /// </summary>
        protected void actionCompleteCallBack()
        {
            if (onActionComplete != null)
            {
                onActionComplete(this);
            }
        }

        /// <summary>
        /// 动作长度
        /// </summary>
        public virtual float Length
        {
            // Zero unless a subclass overrides it with its own duration.
            get { return 0; }
        }

        protected float GotoLength;
        protected bool IsPlay;
        protected bool IsGoto;
        /// <summary>
        /// 设置进入脚本时间点
        /// </summary>
        /// <param name="time"></param>
        public void SetGoto(float time, bool isPlay)
        {
            //获取当前时间，时间加载长度
            GotoLength = time;
            IsPlay = isPlay;
            // Subclasses such as CreatGameObjBaseAction check this flag on their next Enter to
            // shorten their delay.
            IsGoto = true;
        }
    }
}
