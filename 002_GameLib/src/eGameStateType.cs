namespace GameLib
{
    /// <summary>
    /// Game screens a model can be tied to (ModelDisposeAttribute): the model is disposed when
    /// its screen is left.
    /// </summary>
    public enum eGameStateType
    {
        GameMainScreen,     //主界面
    }
}
