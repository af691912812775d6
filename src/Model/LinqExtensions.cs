/*
 * Builds a left outer join for IQueryable sources as an expression tree, so the query provider
 * translates the whole join. It first GroupJoins outer with inner into Tuple<TOuter,
 * IQueryable<TInner>>, and DefaultIfEmpty gives an unmatched outer one default inner. SelectMany
 * then flattens this into (outer, inner) tuples. The final step runs SelectMany over outer: for
 * each outer element it filters those tuples to the ones whose Item1 equals that element, and it
 * feeds their inners to resultSelector. Each Queryable method is located by reflection, and each
 * lambda gets its own ParameterExpression.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Remoting.Contexts;
using System.Windows;
using System.Windows.Controls;
using Expression = System.Linq.Expressions.Expression;

namespace Ixnenex.Model
{
    public static class LinqExtensions
    {
        public static IQueryable<TResult> LeftOuterJoin<TOuter, TInner, TKey, TResult>(
        this IQueryable<TOuter> outer,
        IQueryable<TInner> inner,
        Expression<Func<TOuter, TKey>> outerKeySelector,
        Expression<Func<TInner, TKey>> innerKeySelector,
        Expression<Func<TOuter, TInner, TResult>> resultSelector)
        {
            // Queryable has two three-parameter SelectMany overloads. The one whose collection
            // selector also takes an int index has a longer signature string, so sorting by length
            // and taking the first picks the overload without the index.
            var selectMany = typeof(Queryable).GetMethods()
                .Where(x => x.Name == "SelectMany" && x.GetParameters().Length == 3)
                .OrderBy(x => x.ToString().Length)
                .ToList().First();
            var select = typeof(Queryable).GetMethods()
                .First(x => x.Name == "Select" && x.GetParameters().Length == 2);
            var where = typeof(Queryable).GetMethods()
                .First(x => x.Name == "Where" && x.GetParameters().Length == 2);
            // The five-parameter GroupJoin is the overload without an IEqualityComparer, and the
            // one-parameter DefaultIfEmpty is the one without an explicit default value.
            var groupJoin = typeof(Queryable).GetMethods()
                .First(x => x.Name == "GroupJoin" && x.GetParameters().Length == 5);
            var defaultIfEmpty = typeof(Queryable).GetMethods()
                .First(x => x.Name == "DefaultIfEmpty" && x.GetParameters().Length == 1);

            // This pairs each outer element with its inner group, typed as IQueryable<TInner> so
            // that the group can hold the result of Queryable.DefaultIfEmpty.
            var genericTupleType = typeof(Tuple<,>)
                .MakeGenericType(typeof(TOuter), typeof(IQueryable<>).MakeGenericType(typeof(TInner)));
            var outerParameter = Expression.Parameter(typeof(TOuter));
            // GroupJoin hands its result selector the group as IEnumerable<TInner>. The Convert
            // below recasts it to IQueryable<TInner> so that the Queryable overload of
            // DefaultIfEmpty can be called on it.
            var innerParameter = Expression.Parameter(typeof(IEnumerable<TInner>));
            var groupJoinMethod = groupJoin
                .MakeGenericMethod(typeof(TOuter), typeof(TInner), typeof(TKey), genericTupleType);
            // This is outer.GroupJoin(inner, outerKeySelector, innerKeySelector, (o, g) => new
            // Tuple(o, g.DefaultIfEmpty())), with outer and inner embedded as constants. The
            // members argument binds each constructor argument to its Item property.
            var expression = Expression.Call(null,
                groupJoinMethod,
                Expression.Constant(outer),
                Expression.Constant(inner),
                outerKeySelector,
                innerKeySelector,
                Expression.Lambda(Expression.New(
                    genericTupleType.GetConstructor(genericTupleType.GetGenericArguments()),
                    new Expression[]
                    {
                        outerParameter,
                        Expression.Call(null,
                            defaultIfEmpty.MakeGenericMethod(typeof(TInner)),
                            Expression.Convert(innerParameter, typeof(IQueryable<TInner>))
                        ) 
                    },
                    genericTupleType.GetProperties()),
                    outerParameter, innerParameter)
                );

            // The flattened row type holds one outer element and one inner element, or a default
            // inner when there was no match.
            var genericTupleType2 = typeof(Tuple<,>)
                .MakeGenericType(typeof(TOuter), typeof(TInner));
            var tupleParameter = Expression.Parameter(genericTupleType);
            var innerParameter2 = Expression.Parameter(typeof(TInner));
            var tupleParameter2 = Expression.Parameter(genericTupleType);
            var selectManyMethod = selectMany
                .MakeGenericMethod(genericTupleType, typeof(TInner), genericTupleType2);
            // This is grouped.SelectMany(t => t.Item2, (t, i) => new Tuple(t.Item1, i)). For
            // example, outer A with no match yields (A, null) for a reference TInner, and outer B
            // with matches x1 and x2 yields (B, x1) and (B, x2).
            var selectManyExp = Expression.Call(null, selectManyMethod,
                expression,
                Expression.Lambda(
                    Expression.Convert(
                        Expression.MakeMemberAccess(
                            tupleParameter2, genericTupleType.GetProperty("Item2")
                        ),
                        typeof(IEnumerable<TInner>)
                    ),
                    tupleParameter2
                ),
                Expression.Lambda(
                    Expression.New(
                        genericTupleType2.GetConstructor(genericTupleType2.GetGenericArguments()),
                        new Expression[]
                        {
                            Expression.MakeMemberAccess(tupleParameter, tupleParameter.Type.GetProperty("Item1")),
                            innerParameter2
                        },
                        genericTupleType2.GetProperties()
                    ),
                    tupleParameter,
                    innerParameter2
                )
            );

            var selectParam2 = Expression.Parameter(genericTupleType2);
            var whereParam2 = Expression.Parameter(genericTupleType2);
            // This is the parameter of the final collection selector. Because it is referenced
            // inside the Where lambda, the flattened join is re-filtered once for each outer
            // element.
            var lambdaParam2 = Expression.Parameter(typeof(TOuter));

            // The Where keeps only the flattened pairs whose Item1 equals the current outer
            // element, so each outer element sees just its own matches or its single default.
            var whereSelect = Expression.Call(null, where.MakeGenericMethod(genericTupleType2),
                selectManyExp,
                Expression.Lambda(
                    Expression.Equal(lambdaParam2, Expression.MakeMemberAccess(whereParam2, whereParam2.Type.GetProperty("Item1"))),
                    whereParam2
                )
            );

            // This is the call outer.SelectMany(o => whereSelect.Where(...).Select(p => p.Item2),
            // resultSelector), invoked by reflection on the real outer source so that the result
            // comes from the outer's provider. The Convert matches the IEnumerable<TInner> type
            // that the collection selector requires. Continuing the example, resultSelector sees
            // (A, null), (B, x1) and (B, x2).
            return (IQueryable<TResult>)selectMany
                .MakeGenericMethod(typeof(TOuter), typeof(TInner), typeof(TResult))
                .Invoke(null, new object[] {
                outer,
                Expression.Lambda(
                    Expression.Convert(
                        Expression.Call(
                            null,
                            select.MakeGenericMethod(genericTupleType2, typeof( TInner)),
                            whereSelect,
                            Expression.Lambda(
                                Expression.MakeMemberAccess(
                                    selectParam2,
                                    selectParam2.Type.GetProperty("Item2")
                                ),
                                selectParam2
                            )
                        ),
                        typeof(IEnumerable<TInner>)
                    ),
                    lambdaParam2
                ),
                resultSelector
                });
        }
    }
}
