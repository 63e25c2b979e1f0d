using System;

namespace GameLib
{
    /// <summary>
    /// Marks a model with the game state on whose leaving it is disposed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ModelDisposeAttribute : Attribute
    {
        public readonly eGameStateType StateType;

        public ModelDisposeAttribute(eGameStateType stateType)
        {
            StateType = stateType;
        }
    }
}
