/*
 * Orders PropertyInfo objects by metadata token. Only runtime reflection properties, recognised by
 * their type name, use their token; any other PropertyInfo subclass gets int.MaxValue, so it sorts
 * after runtime ones and compares equal to others of its kind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel.DataAnnotations;

internal class PropertyMetadataComparer:IComparer
    {
        int IComparer.Compare(object x, object y)
        {
            var first = (PropertyInfo)x;
            var second = (PropertyInfo)y;
            int mdta, mdtb;
            mdta = int.MaxValue;
            mdtb = int.MaxValue;

            string s = first.GetType().FullName;
            if (s== "System.Reflection.RuntimePropertyInfo")
                mdta = first.MetadataToken;
            string s1 = second.GetType().FullName;
            if (s1 == "System.Reflection.RuntimePropertyInfo")
                mdtb = second.MetadataToken;
            return mdta.CompareTo(mdtb);
        }
    }
