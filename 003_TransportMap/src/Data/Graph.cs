/*
 * Stores an undirected graph as an adjacency list of vertex sets and answers unweighted
 * shortest-path queries. The constructor adds every vertex before any edge, because AddEdge
 * ignores an edge whose ends are not yet vertices. ShortestPathFunction runs one breadth-first
 * search and returns a function that rebuilds the path to any reached vertex.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TransportMap.Data
{
    public class Graph<T>
    {
        public Dictionary<T, HashSet<T>> AdjacencyList { get; } = new Dictionary<T, HashSet<T>>();

        public Graph() { }

        public Graph(IEnumerable<T> vertices, IEnumerable<Tuple<T, T>> edges)
        {
            foreach (var vertex in vertices)
                AddVertex(vertex);

            foreach (var edge in edges)
                AddEdge(edge);
        }

        public void AddVertex(T vertex)
        {
            // This replaces any existing neighbour set, so adding a vertex twice drops its edges.
            AdjacencyList[vertex] = new HashSet<T>();
        }

        public void AddEdge(Tuple<T, T> edge)
        {
            if (AdjacencyList.ContainsKey(edge.Item1) && AdjacencyList.ContainsKey(edge.Item2))
            {
                AdjacencyList[edge.Item1].Add(edge.Item2);
                AdjacencyList[edge.Item2].Add(edge.Item1);
            }
        }

        public Func<T, IEnumerable<T>> ShortestPathFunction(Graph<T> graph, T start) 
        {
            var previous = new Dictionary<T, T>();
            var queue = new Queue<T>();

            queue.Enqueue(start);
            while(queue.Count > 0)
            {
                var vertex = queue.Dequeue();
                // The start vertex must be in AdjacencyList, or this throws KeyNotFoundException.
                foreach (var neighbor in graph.AdjacencyList[vertex])
                {
                    if (!previous.ContainsKey(neighbor))
                    {
                        previous[neighbor] = vertex;
                        queue.Enqueue(neighbor);
                    }
                }
            }

            return v => {
                var path = new List<T>();
                var current = v;
                // Asking for a vertex the search never reached throws KeyNotFoundException at
                // previous[current].
                while(!current.Equals(start))
                {
                    path.Add(current);
                    current = previous[current];
                }

                path.Add(start);
                path.Reverse();
                return path;
            };
        }
    }
}
