/*
 * A role with no state of its own that borrows from its caster. Scene and Data read the caster's
 * live values, while Init copies position, direction, battle and camp once. Update runs the start
 * hook on the first call and then the update hook, and whenever that hook returns false, the end
 * hook removes the dummy from its scene. Effects added to a dummy are reported to the root caster.
 */
using System.Collections.Generic;
using HonorCore.Mathlib;
using System.Runtime.CompilerServices;

namespace BattleSystem
{
    /// <summary>
    /// 虚拟角色的概念是，在战斗场景中存在的一个抽象角色，持有作用对象的信息，用于完成一系列的处理过程。
    /// 比如常见的吸血过程，吸血需要直接提供对一个角色的增加或减少生命值，比如常见的治疗术，也是持有一个瞬间创建的虚拟角色当作提供加血的来源信息。
    /// (2015/03/26)除此之外，虚拟角色还用于生成战斗人物特效，与开始和结束是对应的，比如一个创建火柱的effect可以持有一个火柱虚拟角色，当施加这个效果时，
    /// 将创建该虚拟体，当效果消失时，虚拟体也同步消失掉。从上面两个用法上来说，虚拟角色实际上是一个不可移动，没有自己的战斗AI过程，只具有自己的攻击范围
    /// 的在一定时间内会存在的角色，是Effect的一个延伸，扩大Effect的执行过程，使虚拟角色本身执行的处理过程。
    /// </summary>
    public class DummyRole : BattleRole
    {   
        /// <summary>
        /// Must be set through Init before Scene or Data is read, or those getters throw
        /// NullReferenceException.
        /// </summary>
        public BattleRole caster = null;
        private bool _isStart = false;
        protected Dictionary<string, object> processData = null;
        public BattleRole RootCaster
        {
            // Walks the chain of dummies. Example: dummy A cast by dummy B cast by a hero returns
            // the hero. A cycle in the chain would recurse without end.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return caster is DummyRole ? (caster as DummyRole).RootCaster : caster; }
        }
        
        public override BattleScene Scene
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return caster.Scene; }
            // Ignores the assigned value, so the scene always follows the caster.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { }
        }

        public override BattleRoleData Data
        {
            // Shared with the caster, so property changes made through a dummy alter the caster's
            // stats.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return caster.Data; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DummyRole():base(){ }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Init(BattleRole caster, Dictionary<string, object> processData)
        {
            this.caster = caster;
            // Copied once, so later caster movement is not followed.
            this.position = caster.position;
            this.Direction = caster.Direction;
            this.processData = processData;
            this.battle = caster.battle;
            this.Camp = caster.Camp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void AddEffects(params Effect[] effects)
        {
            base.AddEffects(effects);
            for (int i = 0; i < effects.Length; i++)
            {
                // Checked because a dummy without a caster, or with a chain ending in null, has no
                // one to notify.
                if (RootCaster != null)
                    RootCaster.DispatchEvent(ERoleEvent.EffectAdd, this, effects[i]);
            }
        }

        //一般不会直接调用虚拟角色的update函数，而是在一些agent中调用它.
        //一般会追加一些其中角色自己的更新过程，执行效果，更新目标等.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Update()
        {
            if (!_isStart) { OnDummyRoleStart(); _isStart = true; }
            // The default update hook returns false, so a plain DummyRole ends on its first
            // Update.
            if (!OnDummyRoleUpdate())
                OnDummyRoleEnd();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool OnDummyRoleUpdate()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void OnDummyRoleStart()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void OnDummyRoleEnd()
        {
            // Overrides should call this base method, or the dummy stays in the scene.
            Scene.RemoveObject(this);
        }
    }
}
