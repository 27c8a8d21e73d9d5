/*
 * Holds annotation objects in a list, with typed add, insert, remove, lookup and copy wrappers
 * over CollectionBase. The CollectionBase hooks OnInsert, OnRemove and OnClear each raise the
 * internal isDirty flag. OnInsert also hands each inserted annotation the Annotations owner that
 * was stored at construction or set later. HitTest walks the list backward to find the object
 * under a point.
 */
namespace DravoTec.WebForms.Annotation
{
    using System;
    using System.Collections;
    using System.Drawing;

    /// <summary>
    /// Typed collection of annotation objects; every change sets isDirty, and inserted objects are
    /// linked to the owning Annotations.
    /// </summary>
    public abstract class AnnotationListBase : CollectionBase, IDisposable
    {
        private Annotations annotations;
        /// <summary>
        /// Set to true by inserts, removals and clears; nothing in this class sets it back to
        /// false.
        /// </summary>
        internal bool isDirty;

        protected AnnotationListBase(Annotations annotations)
        {
            this.annotations = annotations;
        }

        internal virtual Annotations Annotations
        {
            get
            {
                return this.annotations;
            }
            // Replacing the owner affects only objects inserted afterwards; items already in the
            // list keep the owner that SetOwner gave them.
            set
            {
                this.annotations = value;
            }
        }

        /// <summary>
        /// Disposes the items but leaves them in the list.
        /// </summary>
        void IDisposable.Dispose()
        {
            foreach (object item in base.List)
            {
                IDisposable disposable = item as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Switches the object's highlight off before the base removal runs, so an object leaving
        /// the list does not stay highlighted.
        /// </summary>
        protected override void OnRemove(int index, object value)
        {
            ((AnnotationObject) value).OnHighlightChanged(false);
            base.OnRemove(index, value);
            this.isDirty = true;
        }

        protected override void OnInsert(int index, object value)
        {
            base.OnInsert(index, value);
            AnnotationObject annotation = value as AnnotationObject;
            // Values that are not AnnotationObject, which the untyped IList can accept, get no
            // owner but still mark the list dirty.
            if (annotation != null)
            {
                annotation.SetOwner(this.annotations);
            }
            this.isDirty = true;
        }

        protected override void OnClear()
        {
            base.OnClear();
            this.isDirty = true;
        }

        public void Add(AnnotationObject annObj)
        {
            base.List.Add(annObj);
        }

        public void Insert(int index, AnnotationObject annObj)
        {
            base.List.Insert(index, annObj);
        }

        public void Remove(AnnotationObject annObj)
        {
            base.List.Remove(annObj);
        }

        public bool Contains(AnnotationObject annObj)
        {
            return base.List.Contains(annObj);
        }

        public AnnotationObject this[int n]
        {
            get
            {
                return (AnnotationObject) base.List[n];
            }
        }

        public void CopyTo(AnnotationObject[] array, int index)
        {
            base.List.CopyTo(array, index);
        }

        public int IndexOf(AnnotationObject annObject)
        {
            return base.List.IndexOf(annObject);
        }

        /// <summary>
        /// Searches from the end, so the last-added object, drawn on top, wins; lpwHitState keeps
        /// the result of the last test, hfNone when nothing is hit.
        /// </summary>
        public AnnotationObject HitTest(Point ptMouse, ref HitFlag lpwHitState)
        {
            for (int i = base.Count - 1; i >= 0; i--)
            {
                AnnotationObject annotation = this[i];
                // Any flag above hfNone counts as a hit. With three objects, index 2 is tested
                // first, and if it returns hfNone, index 1 is tried next; each test overwrites
                // lpwHitState.
                if ((lpwHitState = annotation.HitTestPixel(ptMouse)) > HitFlag.hfNone)
                {
                    return annotation;
                }
            }
            // With an empty list the loop never runs, and lpwHitState keeps the value the caller
            // passed in.
            return null;
        }
    }
}
