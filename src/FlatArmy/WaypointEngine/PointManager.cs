/*
 * Saves and loads waypoint graphs as XML files under Assets/Resources/Waypoints, one file per
 * level name. Saving renumbers the points by list position, drops null edges and writes one "node"
 * element per point, with position and flag attributes and "edge" children holding neighbour ids.
 * Loading builds a sphere GameObject for each node under a new "waypoints" object, collecting edge
 * ids first, then resolving them to Point references in a second pass, because an edge may name a
 * node that appears later in the file.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace DalriVex.FlatArmy.WaypointEngine
{
    public class PointManager
    {
        public static void SaveWaypoints(List<Point> waypoints, string levelName)
        {
            string pathToFile = "Assets/Resources/Waypoints/" + levelName + ".xml";
            // Writes an empty root element first, so the XmlDocument loaded next has a
            // DocumentElement to append nodes to.
            XmlTextWriter osw = new XmlTextWriter(pathToFile, System.Text.Encoding.UTF8);
            osw.WriteStartDocument();
            osw.WriteStartElement("root");
            osw.WriteEndElement();
            osw.Close();

            XmlDocument document = new XmlDocument();
            document.Load(pathToFile);

            // Ids become list positions, so the third point gets id 2, and the edge ids written
            // below use this numbering.
            for (int i = 0; i < waypoints.Count; i++)
            {
                waypoints[i].Id = i;
            }

            foreach (Point point in waypoints)
            {
                if (point != null)
                {
                    // Null edges are removed before writing, because AddPointNode reads Id from
                    // every edge.
                    point.Edges = point.Edges.Where(o => o != null).ToList();
                    AddPointNode(document, point);
                }
            }

            document.Save(pathToFile);

            Debug.Log(pathToFile + " SAVED");
        }

        private static void AddPointNode(XmlDocument document, Point point)
        {
            XmlNode node = document.CreateElement("node");
            document.DocumentElement.AppendChild(node);

            AddAttribute(node, "id", point.Id.ToString());
            // Only x and y are written; LoadPoint sets z back to 0.
            AddAttribute(node, "x", point.transform.position.x.ToString());
            AddAttribute(node, "y", point.transform.position.y.ToString());
            AddAttribute(node, "ground", point.isGround.ToString());
            AddAttribute(node, "respawn", point.isRespawn.ToString());
            AddAttribute(node, "bonus", point.isBonus.ToString());

            foreach (Point edge in point.Edges)
            {
                XmlNode edges = document.CreateElement("edge");
                edges.InnerText = edge.Id.ToString();
                node.AppendChild(edges);
            }
        }

        private static void AddAttribute(XmlNode node, string key, string value)
        {
            XmlAttribute attribute = node.OwnerDocument.CreateAttribute(key);
            attribute.Value = value;
            node.Attributes.Append(attribute);
        }

        public static List<Point> LoadWaypoints(string levelName, Transform parent)
        {
            List<Point> points = new List<Point>();

            XmlDocument document = new XmlDocument();
            // With no resolver, no external DTDs or entities are fetched while the file loads.
            document.XmlResolver = null;
            document.Load("Assets/Resources/Waypoints/" + levelName + ".xml");

            GameObject waypoints = new GameObject("waypoints");
            waypoints.transform.SetParentClear(parent);

            // First pass: every child of root becomes a Point whose edge ids are kept in
            // EdgesIndexes but not yet linked.
            foreach (XmlNode node in (XmlElement)document["root"])
            {
                points.Add(LoadPoint(node, waypoints.transform));
            }

            foreach (Point point in points)
            {
                foreach (int edge in point.EdgesIndexes)
                {
                    // Each lookup is a linear search by id; an id with no match logs a warning and
                    // that edge is left out.
                    Point edgePoint = points.FirstOrDefault(o => o.Id == edge);

                    if (edgePoint != null)
                        point.Edges.Add(edgePoint);
                    else
                        Debug.LogWarning("missed point " + edge);
                }
            }

            return points;
        }

        public static Point CreatePoint(Transform parent)
        {
            GameObject gameObj = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            gameObj.transform.SetParentClear(parent);
            // Scales the sphere to a tenth of its size so it serves as a small marker.
            gameObj.transform.localScale = Vector3.one * 0.1f;
            Point point = gameObj.AddComponent<Point>();

            return point;
        }

        private static Point LoadPoint(XmlNode node, Transform parent)
        {
            Point point = CreatePoint(parent);
            point.transform.position = new Vector3(node.GetAttrFloat("x"), node.GetAttrFloat("y"), 0);
            point.Id = node.GetAttrInt("id");
            point.isGround = node.GetAttrBool("ground");
            point.isRespawn = node.GetAttrBool("respawn");
            // Files without a bonus attribute load with isBonus false.
            point.isBonus = node.GetAttrBool("bonus", false);

            // Every child element is taken as an edge, and int.Parse throws if its text is not a
            // whole number.
            foreach (XmlNode child in node)
            {
                point.EdgesIndexes.Add(int.Parse(child.InnerText));
            }

            return point;
        }
    }
}
