// Stand-in for Stimulsoft Reports (report dictionary): a small working replacement written from
// this program's callers. A plain stand-in: the object model and its own template file format;
// rendering, printing and the designer are not rebuilt. No SQL is run here.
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
