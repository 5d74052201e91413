// Stand-in for the PagedList package, which no registry here serves: IPagedList<T> and
// ToPagedList for queries and sequences, written for this project from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PagedList
{
    /// <summary>
    /// One page of a larger sequence, with the figures a pager needs.
    /// </summary>
    public interface IPagedList<out T> : IEnumerable<T>
    {
        int PageNumber { get; }
        int PageSize { get; }
        int TotalItemCount { get; }
        int PageCount { get; }
    }

    /// <summary>
    /// The items of one 1-based page and the total count of the whole sequence.
    /// </summary>
    public class PagedList<T> : IPagedList<T>
    {
        private readonly List<T> items;

        public PagedList(IQueryable<T> superset, int pageNumber, int pageSize)
        {
            if (pageNumber < 1)
                throw new ArgumentOutOfRangeException("pageNumber", pageNumber, "PageNumber cannot be below 1.");
            if (pageSize < 1)
                throw new ArgumentOutOfRangeException("pageSize", pageSize, "PageSize cannot be less than 1.");

            PageNumber = pageNumber;
            PageSize = pageSize;
            // On a database query both the count and the page run in the database.
            TotalItemCount = superset == null ? 0 : superset.Count();
            items = superset == null || TotalItemCount == 0
                ? new List<T>()
                : superset.Skip((pageNumber - 1) * pageSize).Take(pageSize).ToList();
        }

        public int PageNumber { get; private set; }
        public int PageSize { get; private set; }
        public int TotalItemCount { get; private set; }

        public int PageCount
        {
            get { return (TotalItemCount + PageSize - 1) / PageSize; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class PagedListExtensions
    {
        public static IPagedList<T> ToPagedList<T>(this IQueryable<T> superset, int pageNumber, int pageSize)
        {
            return new PagedList<T>(superset, pageNumber, pageSize);
        }

        public static IPagedList<T> ToPagedList<T>(this IEnumerable<T> superset, int pageNumber, int pageSize)
        {
            return new PagedList<T>(superset == null ? null : superset.AsQueryable(), pageNumber, pageSize);
        }
    }
}
