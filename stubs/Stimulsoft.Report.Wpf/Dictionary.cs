// Plain stand-in for Stimulsoft Reports (report dictionary), written from this program's callers:
// the object model and a template file format of its own. Render fills the SQL sources, the viewer
// shows the rows with fields and aggregates filled in and Print prints those plain lines; layout
// and the designer are not rebuilt.
using System.Collections;

namespace Stimulsoft.Report.Dictionary
{
    public class StiDictionary
    {
        public StiDictionary()
        {
            Databases = new StiDatabaseCollection();
            DataSources = new StiDataSourcesCollection();
        }

        public StiDatabaseCollection Databases { get; private set; }
        public StiDataSourcesCollection DataSources { get; private set; }

        /// <summary>Nothing to bring in line: the stand-in keeps no derived data.</summary>
        public void Synchronize()
        {
        }
    }

    public abstract class StiDatabase
    {
        public string Name { get; set; }
    }

    public class StiSqlDatabase : StiDatabase
    {
        public string ConnectionString { get; set; }
    }

    public abstract class StiDataSource
    {
        public string Name { get; set; }
    }

    public class StiSqlSource : StiDataSource
    {
        public string NameInSource { get; set; }
        public string SqlCommand { get; set; }
    }

    public class StiDatabaseCollection : CollectionBase
    {
        public void Add(StiDatabase database)
        {
            List.Add(database);
        }

        public StiDatabase this[int index]
        {
            get { return (StiDatabase)List[index]; }
        }
    }

    public class StiDataSourcesCollection : CollectionBase
    {
        public void Add(StiDataSource dataSource)
        {
            List.Add(dataSource);
        }

        public StiDataSource this[int index]
        {
            get { return (StiDataSource)List[index]; }
        }
    }
}
