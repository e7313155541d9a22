/*
 * Orders workstation objects so that children come before their parents. An object sorts after
 * another when the other's UniqueId begins with its own UniqueId. A RestFolder also sorts after a
 * RestObject from the same project when the folder is among that object's parent folders. Same
 * references and equal UniqueIds compare as 0; every remaining case returns -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Workstation.Model.Domain
{
    /// <summary>
    /// This comparer is to sort the list of WorkstationObject, put the child object before the parent.
    /// </summary>
    public class WorkstationObjectLevelComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            var obj1 = x as IWorkstationObject;
            var obj2 = y as IWorkstationObject;

            if (object.ReferenceEquals(obj1,obj2))
            {
                return 0;
            }
            
            if (obj1 == null || obj2 == null)
            {
                return -1;
            }

            if (object.Equals(obj1.UniqueId, obj2.UniqueId))
            {
                return 0;
            }

            // For example, obj1 "a/b" and obj2 "a/b/c" return 1, so obj1, the parent, is placed
            // after obj2.
            if (!string.IsNullOrEmpty(obj1.UniqueId) && !string.IsNullOrEmpty(obj2.UniqueId) && obj2.UniqueId.StartsWith(obj1.UniqueId))
            {
                return 1;
            }

            if (obj2 is RestServer.RestObject && obj1 is RestServer.RestFolder && obj2.Project?.UniqueId?.Equals(obj1.Project?.UniqueId) == true)
            {
                // The walk climbs through parent folders until it finds obj1's UniqueId or reaches
                // a parent that is not a RestFolder.
                IWorkstationContainer parentObject = (obj2 as RestServer.RestObject).ParentDataObject;
                while (parentObject != null)
                {
                    if (parentObject.UniqueId.Equals(obj1.UniqueId))
                    {
                        return 1;
                    }
                    else
                    {
                        parentObject = (parentObject as RestServer.RestFolder)?.ParentDataObject;
                    }
                }
            }

            return -1;
        }
    }
}
