using System;
using System.Linq.Expressions;

namespace CassandraExtensions
{
    public static class EntityExtensions
    {
        /// <summary>
        /// The name of the member the expression reads, e.g. "day_yyyymmdd" for a => a.day_yyyymmdd.
        /// </summary>
        public static string PropertyName<T, TProperty>(this T entity, Expression<Func<T, TProperty>> property)
        {
            return ((MemberExpression)property.Body).Member.Name;
        }
    }
}
