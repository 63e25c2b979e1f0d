namespace GameLib
{
    /// <summary>
    /// Base of the hero window's tab panels: the window shows and hides them as tabs change and
    /// tells them when it closes.
    /// </summary>
    public abstract class HeroChildPanel
    {
        public virtual void ShowWgt()
        {
        }

        public virtual void HideWgt()
        {
        }

        public virtual void OnExit()
        {
        }
    }
}
