/*
 * Stores access and refresh tokens per user in tokens.xml, as user elements under a tokens root;
 * the file path is resolved against the process's current directory. WriteToken replaces the whole
 * file with a single user, and ReWriteToken updates the pair of a user already in it. The two
 * readers look a user up by username.
 */
using System.Xml;
using System.Xml.Linq;
using Expert.Kassa.Types;
using System.Linq;

namespace Expert.Kassa.Services
{
    public static class XMLWorker
    {
        public static string ReadToken(string username)
        {
            //Определяем объект XmlDocument
            XmlDocument xDoc = new XmlDocument();
            // With no resolver, external resources referenced by the file are not fetched while it
            // loads.
            xDoc.XmlResolver = null;
            //Загружаем файл свойств
            xDoc.Load("tokens.xml");

            // Every child of the root must be an element with a username and an access attribute;
            // a comment node or a missing attribute makes this throw. The first matching user
            // wins.
            foreach (XmlNode node in xDoc.DocumentElement)
            {
                XmlNode user = node.Attributes.GetNamedItem("username");
                XmlNode token = node.Attributes.GetNamedItem("access");

                if (user.Value == username)
                {
                    return token.Value;
                }
            }
            // An unknown user yields an empty string, not null; ReadRefreshToken behaves the same
            // way.
            return string.Empty;
        }

        public static string ReadRefreshToken(string username)
        {
            //Определяем объект XmlDocument
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            //Загружаем файл свойств
            xDoc.Load("tokens.xml");

            foreach (XmlNode node in xDoc.DocumentElement)
            {
                XmlNode user = node.Attributes.GetNamedItem("username");
                XmlNode token = node.Attributes.GetNamedItem("refresh");

                if (user.Value == username)
                {
                    return token.Value;
                }
            }
            return string.Empty;
        }

        //Запись токена в файл
        //Если файла нет, то он создается
        public static void WriteToken(Token token)
        {
            XDocument xdoc = new XDocument();
            XElement list = CreateNoodsXML(token);
            xdoc.Add(list);
            xdoc.Save("tokens.xml");
        }

        //Изменение токена в файле
        public static void ReWriteToken(Token token)
        {
            XDocument xdoc = XDocument.Load("tokens.xml");

            foreach (XElement route in xdoc.Element("tokens").Elements("user").ToList())
            {
                // A user not already in the file is not added, and the file is then saved
                // unchanged.
                if (route.Attribute("username").Value == token.User)
                {
                    route.Attribute("access").Value = token.Access;
                    route.Attribute("refresh").Value = token.Refresh;
                }
            }
            xdoc.Save("tokens.xml");
        }

        //Формирует XML-объект
        private static XElement CreateNoodsXML(Token token)
        {
            // Creates the tokens root holding a single user element with id, username, access and
            // refresh attributes, the layout the readers expect.
            XElement xTokens = new XElement("tokens");
            XElement xUser1 = new XElement("user");
            XAttribute xIdUser1 = new XAttribute("id", token.ID);
            XAttribute xNameUser1 = new XAttribute("username", token.User);
            XAttribute xAccessUser1 = new XAttribute("access", token.Access);
            XAttribute xRefreshUser1 = new XAttribute("refresh", token.Refresh);

            xUser1.Add(xIdUser1);
            xUser1.Add(xNameUser1);

            xUser1.Add(xAccessUser1);
            xUser1.Add(xRefreshUser1);


            xTokens.Add(xUser1);

            return xTokens;
        }
    }
}
