/*
 * Reflection helpers. One loads an assembly by name and returns every type in it. The nested
 * TransExpV2 builds a compiled delegate that copies same-named properties into a new TOut. The
 * static constructor builds that delegate once, on first use of each TIn/TOut pair, and after that
 * Trans costs only a delegate call.
 */
using Microsoft.CSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace GarvoDex.BillingAssistant.UI.Other
{
    public class TypeHelper
    {
        public TypeHelper()
        {
        }

        public static Type[] GetTypesInNameSpace(string nameSpace)
        {
            Type[] result;
            try
            {
                // Assembly.Load takes an assembly name, not a namespace, so the argument must name
                // an assembly the runtime can resolve.
                System.Reflection.Assembly assembly = System.Reflection.Assembly.Load(nameSpace);
                result = assembly.GetTypes();
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            return result;
        }

        public static class TransExpV2<TIn, TOut>
        {
            private static readonly System.Func<TIn, TOut> cache;

            static TransExpV2()
            {
                TypeHelper.TransExpV2<TIn, TOut>.cache = TypeHelper.TransExpV2<TIn, TOut>.GetFunc();
            }

            private static System.Func<TIn, TOut> GetFunc()
            {
                System.Linq.Expressions.ParameterExpression parameterExpression = System.Linq.Expressions.Expression.Parameter(typeof(TIn), "p");
                System.Collections.Generic.List<System.Linq.Expressions.MemberBinding> list = new System.Collections.Generic.List<System.Linq.Expressions.MemberBinding>();
                System.Reflection.PropertyInfo[] properties = typeof(TOut).GetProperties();
                for (int i = 0; i < properties.Length; i++)
                {
                    System.Reflection.PropertyInfo propertyInfo = properties[i];
                    // Only writable TOut properties are bound. Each one needs a public property of
                    // the same name on TIn, because a null from GetProperty makes
                    // Expression.Property throw. Inside the static constructor that error surfaces
                    // as TypeInitializationException on every use of this pair.
                    if (propertyInfo.CanWrite)
                    {
                        System.Linq.Expressions.MemberExpression member = System.Linq.Expressions.Expression.Property(parameterExpression, typeof(TIn).GetProperty(propertyInfo.Name));
                        list.Add(System.Linq.Expressions.Expression.Bind(propertyInfo, member));
                    }
                }
                // The built lambda is p => new TOut { A = p.A, B = p.B }, so TOut needs a public
                // parameterless constructor and each bound property type must match.
                System.Linq.Expressions.MemberInitExpression body = System.Linq.Expressions.Expression.MemberInit(System.Linq.Expressions.Expression.New(typeof(TOut)), list.ToArray());
                return System.Linq.Expressions.Expression.Lambda<System.Func<TIn, TOut>>(body, new System.Linq.Expressions.ParameterExpression[]
            {
                parameterExpression
            }).Compile();
            }

            public static TOut Trans(TIn tIn)
            {
                return TypeHelper.TransExpV2<TIn, TOut>.cache.Invoke(tIn);
            }
        }
    }
}
