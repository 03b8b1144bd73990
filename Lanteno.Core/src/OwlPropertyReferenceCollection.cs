/*
 * Stores the property values of one OwlInstance in two lists, one of object property references
 * and one of datatype property references, and exposes each through a read-only view class. Both
 * Add methods read the Optimization settings of the instance's ontology, or the global ones when
 * it has none. Those settings decide whether a new reference is dropped as a second value of a
 * functional property or as a duplicate. Adding an object property reference whose property has an
 * inverse also adds the inverse reference to the target instance. Each stored reference has its
 * Parent set to the owning instance.
 */
namespace Lanteno.Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.SqlTypes;

    public class OwlPropertyReferenceCollection
    {
        /// <summary>
        /// Read-only view over the object property list. It has no Add or Remove, so changes go
        /// through the outer collection.
        /// </summary>
        public class ObjectCollection : IEnumerable<OwlObjectPropertyReference>
        {
            private List<OwlObjectPropertyReference> objPropRefList;

            /// <summary>
            /// Keeps the list it is given rather than a copy, so later adds and removes on the
            /// owner show up here.
            /// </summary>
            public ObjectCollection(List<OwlObjectPropertyReference> objPropRefList)
            {
                this.objPropRefList = objPropRefList;
            }

            public OwlObjectPropertyReference this[int index]
            {
                get { return objPropRefList[index]; }
            }

            /// <summary>
            /// Returns every reference to the given property, since a non-functional property may
            /// hold several values. The result is an empty array when there are none, never null.
            /// </summary>
            public OwlObjectPropertyReference[] this[string uri]
            {
                get 
                {
                    List<OwlObjectPropertyReference> refs = new List<OwlObjectPropertyReference>();

                    foreach (OwlObjectPropertyReference propRef in objPropRefList)
                    {
                        if (propRef.PropertyReference.Uri == uri)
                            refs.Add(propRef);
                    }
                    return refs.ToArray();
                }
            }

            public int Count
            {
                get
                {
                    return objPropRefList.Count;    
                }
            }
            
            public override string ToString()
            {
                return string.Format("Count = {0}", Count);
            }

            #region IEnumerable<OwlObjectPropertyReference> Members

            public IEnumerator<OwlObjectPropertyReference> GetEnumerator()
            {
                return objPropRefList.GetEnumerator();  
            }
            #endregion

            #region IEnumerable Members

            IEnumerator IEnumerable.GetEnumerator()
            {
                return objPropRefList.GetEnumerator();  
            }

            #endregion

        }

        /// <summary>
        /// Same kind of view as ObjectCollection, over the datatype property list.
        /// </summary>
        public class DatatypeCollection : IEnumerable<OwlDatatypePropertyReference>
        {
            private List<OwlDatatypePropertyReference> dataPropRefList;

            public DatatypeCollection(List<OwlDatatypePropertyReference> dataPropRefList)
            {
                this.dataPropRefList = dataPropRefList;
            }

            public OwlDatatypePropertyReference this[int index]
            {
                get { return dataPropRefList[index]; }
            }

            /// <summary>
            /// As for object references: all matches by property Uri, or an empty array if there
            /// are none.
            /// </summary>
            public OwlDatatypePropertyReference[] this[string uri]
            {
                get
                {
                    List<OwlDatatypePropertyReference> refs = new List<OwlDatatypePropertyReference>();

                    foreach (OwlDatatypePropertyReference propRef in dataPropRefList)
                    {
                        if (propRef.PropertyReference.Uri == uri)
                            refs.Add(propRef);
                    }
                    return refs.ToArray();
                }
            }

            public int Count
            {
                get
                {
                    return dataPropRefList.Count;
                }
            }

            public override string ToString()
            {
                return string.Format("Count = {0}", Count);
            }

            #region IEnumerable<OwlDatatypePropertyReference> Members

            public IEnumerator<OwlDatatypePropertyReference> GetEnumerator()
            {
                return dataPropRefList.GetEnumerator();
            }
            #endregion

            #region IEnumerable Members

            IEnumerator IEnumerable.GetEnumerator()
            {
                return dataPropRefList.GetEnumerator();
            }

            #endregion

        }

        private OwlInstance parent;
        /// <summary>
        /// The two lists are owned here, and the views below wrap the very same list objects.
        /// </summary>
        private List<OwlObjectPropertyReference> objPropRefList;
        private List<OwlDatatypePropertyReference> dataPropRefList;
        private ObjectCollection objPropRefCollection;
        private DatatypeCollection dataPropRefCollection;

        public OwlPropertyReferenceCollection(OwlInstance parent)
        {
            this.parent = parent;
            this.objPropRefList = new List<OwlObjectPropertyReference>();
            this.dataPropRefList = new List<OwlDatatypePropertyReference>();
            this.objPropRefCollection = new ObjectCollection(objPropRefList);
            this.dataPropRefCollection = new DatatypeCollection(dataPropRefList);
        }

        public int Count
        {
            get
            {
                // Sum of both kinds: 2 object and 3 datatype references give 5.
                return objPropRefList.Count + dataPropRefList.Count;
            }
        }

        public ObjectCollection Object
        {
            get
            {
                return objPropRefCollection;
            }
        }

        public DatatypeCollection Datatype
        {
            get
            {
                return dataPropRefCollection;
            }
        }

        public void Add(OwlObjectPropertyReference propRef)
        {
            // The public entry always asks for the inverse, which is added only if the ontology
            // settings allow it.
            Add(propRef, true);
        }

        /// <summary>
        /// addInverse is false only when this call is itself adding an inverse. That stops the
        /// target from adding a reverse of the reverse back onto the original instance.
        /// </summary>
        protected internal void Add(OwlObjectPropertyReference propRef, bool addInverse)
        {
            // An instance with no ontology falls back to Ontology.GlobalOptimizations.
            Ontology.Optimization optimizations = parent.Ontology != null ? parent.Ontology.Optimizations : Ontology.GlobalOptimizations;

            OwlObjectProperty owlProperty = propRef.Property;

            // A functional property with enforcement on keeps only its first value: any later
            // reference to the same property is dropped silently, whatever it points to.
            // Otherwise, including a functional property with enforcement off, the duplicate check
            // drops a reference only when both the property Uri and the target Uri match. Example:
            // with knows→A stored, knows→A is dropped and knows→B is added.
            if (owlProperty.IsFunctional && optimizations.EnforceFunctionalPropertyConstraint)
            {
                foreach (OwlObjectPropertyReference existingPropRef in objPropRefList)
                {
                    if (propRef.PropertyReference.Uri == existingPropRef.PropertyReference.Uri)
                        return;
                }
            }
            else if (optimizations.CheckForDuplicatePropertyReferences)
            {
                foreach (OwlObjectPropertyReference existingPropRef in objPropRefList)
                {
                    if ((propRef.PropertyReference.Uri == existingPropRef.PropertyReference.Uri) &&
                        (propRef.Referenced.Uri == existingPropRef.Referenced.Uri))
                        return;
                }
            }

            // Runs only after the checks above have passed, so a dropped reference never creates
            // an inverse. The inverse goes through the target's own Add and may still be dropped
            // there by its checks.
            if (optimizations.AddInverseObjectPropertyReference && parent != null && addInverse)
            {
                OwlObjectProperty owlProp = propRef.Property;

                if (owlProp.IsInverse)
                {
                    // A target that does not resolve gets no inverse, but this reference is still
                    // stored.
                    OwlInstance refResolved = propRef.Referenced.Resolve();
                    if (refResolved != null)
                        refResolved.Properties.Add(new OwlObjectPropertyReference(owlProp.Inverse, parent), false);
                }
            }

            // Parent is set on the reference itself, binding it to this instance before it is
            // stored.
            propRef.Parent = parent;
            this.objPropRefList.Add(propRef);
        }

        /// <summary>
        /// Same functional and duplicate rules as for object references. Here a duplicate means the
        /// same property Uri and a Value equal under ==. Datatype values get no inverse.
        /// </summary>
        public void Add(OwlDatatypePropertyReference propRef)
        {
            Ontology.Optimization optimizations = parent.Ontology != null ? parent.Ontology.Optimizations : Ontology.GlobalOptimizations;

            OwlDatatypeProperty owlProperty = propRef.Property;

            if (owlProperty.IsFunctional && optimizations.EnforceFunctionalPropertyConstraint)
            {
                foreach (OwlDatatypePropertyReference existingPropRef in dataPropRefList)
                {
                    if (owlProperty.Uri == existingPropRef.PropertyReference.Uri)
                        return;
                }
            }
            else if (optimizations.CheckForDuplicatePropertyReferences)
            {
                foreach (OwlDatatypePropertyReference existingPropRef in dataPropRefList)
                {
                    if ((owlProperty.Uri == existingPropRef.PropertyReference.Uri) &&
                        (propRef.Value == existingPropRef.Value))
                        return;
                }
            }

            propRef.Parent = parent;
            this.dataPropRefList.Add(propRef);
        }

        /// <summary>
        /// Removes only this side; an inverse reference added to the target instance stays there.
        /// </summary>
        public void Remove(OwlObjectPropertyReference propRef)
        {
            this.objPropRefList.Remove(propRef);
        }

        public void Remove(OwlDatatypePropertyReference propRef)
        {
            this.dataPropRefList.Remove(propRef);
        }

        public override string ToString()
        {
            return string.Format("Count = {0}", Count);
        }

        /// <summary>
        /// Builds a collection for a new owner and copies each reference through its Clone, keeping
        /// order. It fills the lists directly instead of calling Add, so no functional or duplicate
        /// checks run, no inverse references are created, and Parent is not assigned here.
        /// </summary>
        internal OwlPropertyReferenceCollection Clone(OwlInstance parent)
        {
            OwlPropertyReferenceCollection clone = new OwlPropertyReferenceCollection(parent);
            
            for (int i = 0; i < objPropRefList.Count; i++)
                clone.objPropRefList.Add((OwlObjectPropertyReference)objPropRefList[i].Clone());

            for (int i = 0; i < dataPropRefList.Count; i++)
                clone.dataPropRefList.Add((OwlDatatypePropertyReference)dataPropRefList[i].Clone());

            return clone;
        }

    }

}
