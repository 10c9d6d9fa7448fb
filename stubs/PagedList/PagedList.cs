// Stand-in for the PagedList package: one page of a query, counted and fetched in the database.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PagedList
{
    public interface IPagedList<out T> : IEnumerable<T>
    {
        int PageCount { get; }
        int PageNumber { get; }
        bool HasPreviousPage { get; }
        bool HasNextPage { get; }
    }

    public class PagedList<T> : IPagedList<T>
    {
        private readonly List<T> items;

        /// <summary>
        /// The PagedList package throws ArgumentOutOfRangeException when pageNumber or pageSize is
        /// below 1; this stub checks neither.
        /// </summary>
        public PagedList(IQueryable<T> source, int pageNumber, int pageSize)
        {
            PageNumber = pageNumber;
            PageCount = (source.Count() + pageSize - 1) / pageSize;
            items = source.Skip((pageNumber - 1) * pageSize).Take(pageSize).ToList();
        }

        public int PageCount { get; private set; }
        public int PageNumber { get; private set; }
        public bool HasPreviousPage { get { return PageNumber > 1; } }
        public bool HasNextPage { get { return PageNumber < PageCount; } }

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
        public static IPagedList<T> ToPagedList<T>(this IQueryable<T> source, int pageNumber, int pageSize)
        {
            return new PagedList<T>(source, pageNumber, pageSize);
        }
    }
}
