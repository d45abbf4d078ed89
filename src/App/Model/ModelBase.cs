/**
 * Base model.
 */
using UnityEngine;
using System;
using System.Reflection;

namespace App.Model
{
    /// <summary>
    /// Base model.
    /// </summary>
    public abstract class ModelBase
    {
        /// <summary>
        /// Starts true, so a new model counts as changed until something calls SetChanged(false).
        /// </summary>
        protected bool changed = true;

        /// <summary>
        /// Constructor
        /// </summary>
        protected ModelBase()
        {
        }

        /// <summary>
        /// Set changed flag
        /// </summary>
        /// <param name="val">value</param>
        public void SetChanged(bool val)
        {
            changed = val;
        }

        /// <summary>
        /// Check changed flag
        /// </summary>
        /// <returns></returns>
        public bool IsChanged()
        {
            return changed;
        }

        /// <summary>
        /// 指定したパスのメンバーの値を取得します
        /// </summary>
        /// <param name="path">パス（"表示名.TweenListPair.List"など）</param>
        /// <returns></returns>
        public object GetByPath(string path)
        {
            // Walks public fields by dot-separated names, starting from GetSearchTarget(). For
            // example, "A.B" reads field A and then field B of that value. A missing field or a
            // null value along the way returns null instead of throwing. Properties are not
            // matched.
            object searchTarget = GetSearchTarget();
            foreach (string pathItem in path.Split('.'))
            {
                if (searchTarget == null) return null;

                FieldInfo fieldInfo = searchTarget.GetType().GetField(pathItem);
                if (fieldInfo == null) return null;

                searchTarget = fieldInfo.GetValue(searchTarget);
            }

            return searchTarget;
        }

        /// <summary>
        /// Subclasses can override this to start path lookups from another object instead of the
        /// model itself.
        /// </summary>
        protected virtual object GetSearchTarget()
        {
            return this;
        }

        public void DebugWarningPrint()
        {
        }

        public void DebugPrint()
        {
        }

        /// <summary>
        /// Reads only this object's own type, not GetSearchTarget(), and takes a single field name
        /// with no dots.
        /// </summary>
        public void setFieledVal(string key, object val)
        {
            Type type = this.GetType();
            FieldInfo fieldInfo = type.GetField(key);
            fieldInfo.SetValue(this, val);
        }

        /// <summary>
        /// Same lookup as setFieledVal: one public field name on this object's own type.
        /// </summary>
        public object getFieledVal(string key)
        {
            Type type = this.GetType();
            FieldInfo fieldInfo = type.GetField(key);
            return fieldInfo.GetValue(this);
        }

    }
}
