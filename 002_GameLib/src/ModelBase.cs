/*
 * Base class for data models, offering only an empty overridable Dispose.
 */
using UnityEngine;

/* 数据模型基类 ModelBase
 */
namespace GameLib
{
    public class ModelBase
    {
        /// <summary>
        /// Does nothing here; derived models can override it for cleanup.
        /// </summary>
        public virtual void Dispose()
        {

        }
    }
}
