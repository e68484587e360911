/*
 * Defines the WCF service contract a client uses to work with a Lordario server: login checks,
 * database lifecycle and configuration, knowledge edits, reasoning and SPARQL queries,
 * annotations, namespace mappings and graph-backend settings. Many queries come in two parts. A
 * start call returns a Guid, and a separate Result call takes a Guid job id and returns the data.
 * Job and process operations let callers poll status or cancel in between. Calls ending in Fast
 * take their input and return data in one round trip. Every operation declares
 * LordarioExceptionFault as a typed fault, so the service can report errors as FaultException of
 * that type instead of untyped faults.
 */
namespace Lordario.Client {

  #region ILordarioClient

  /// <summary>
  /// SessionMode.Allowed lets a binding keep a session when it supports one, and still accepts
  /// bindings that do not. Whether per-caller values such as the login, page size or ordering carry
  /// over between calls therefore depends on the binding and the service, not on this contract.
  /// Besides its own operations, the interface inherits IUserManager and ILogManagerReader, so one
  /// client type exposes all three. It also inherits IDisposable, whose Dispose is declared again
  /// at the end.
  /// </summary>
  [System.ServiceModel.ServiceContract(SessionMode = System.ServiceModel.SessionMode.Allowed)]
  public interface ILordarioClient : Lordario.UserManagement.IUserManager, Lordario.LogManagement.ILogManagerReader, System.IDisposable {
    /// <summary>
    /// WCF needs every operation name in a contract to be unique. Without these Name settings, both
    /// IsLoggedIn overloads would map to IsLoggedIn and the contract would fail to load. This
    /// overload goes on the wire as IsLoggedInUser, and WCF returns the username out-parameter in
    /// the reply next to the bool.
    /// </summary>
    [System.ServiceModel.OperationContract(Name="IsLoggedInUser")]
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    bool IsLoggedIn(out string username);
    
    /// <summary>
    /// The parameterless overload keeps the name IsLoggedIn. The Name value feeds into the action
    /// the client sends, so changing either Name must be matched on the service side.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract(Name="IsLoggedIn")]
    bool IsLoggedIn();
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    string GetLoggedInUsername();
    
    /// <summary>
    /// DateTimeOffset carries its UTC offset with the value, so the start point means the same
    /// instant on client and server even when their time zones differ.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(LogEntry[]))]
    [System.ServiceModel.ServiceKnownType(typeof(System.DateTimeOffset))]
    LogEntry[] GetLogStartingAt(System.DateTimeOffset startAt);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(string[]))]
    string[] GetDatabases();
    
    /// <summary>
    /// No database name is passed here or to SetDefaultPageSize, so this page size is not tied to a
    /// database. FetchNext also takes its own optional pageSize argument.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    int GetDefaultPageSize();
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    void SetDefaultPageSize(int pageSize);
    
    /// <summary>
    /// Like the page size pair, GetOrdering and SetOrdering name no database. The Ordering value
    /// travels as a serialized enum or data type in both directions.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    Ordering GetOrdering();
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(Ordering))]
    void SetOrdering(Ordering order);
    
    /// <summary>
    /// Takes a job id and reports a bool plus a further job id through nextJobId. pageSize defaults
    /// to 0, but default values on contract parameters are not carried in WCF metadata. They apply
    /// only to code compiled against this interface, and a proxy generated from service metadata
    /// must pass every argument. The same holds for every default in this contract.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    bool FetchNext(System.Guid jobId, out System.Guid nextJobId, int pageSize = 0);

    /// <summary>
    /// Checking here and then calling CreateDatabase takes two separate round trips, so the answer
    /// can be stale by the time the second call arrives. CreateDatabaseIfNotExists takes the same
    /// creation arguments in a single call.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    bool IsDatabaseExist(string dbName);
    
    /// <summary>
    /// The bool and errorMessage come back in one reply. A caller can learn why the server is not
    /// ready without having to catch a LordarioExceptionFault.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    bool IsLordarioServerReady(out string errorMessage);

    /// <summary>
    /// For C# callers, grapdb defaults to GraphBackend.None and replicationFactor to 1.
    /// GraphBackend is registered as a known type for this operation. default_namespace is required
    /// here, and GetDefaultNamespace reads a namespace back per database name.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(Lordario.Configuration.GraphBackend))]
    void CreateDatabase(string dbName, string default_namespace, Lordario.Configuration.GraphBackend grapdb = Lordario.Configuration.GraphBackend.None, int replicationFactor = 1);
    
    /// <summary>
    /// Its parameter list and defaults mirror CreateDatabase one for one. If the creation options
    /// change, both signatures and both service implementations have to change together.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(Lordario.Configuration.GraphBackend))]
    void CreateDatabaseIfNotExists(string dbName, string default_namespace, Lordario.Configuration.GraphBackend grapdb = Lordario.Configuration.GraphBackend.None, int replicationFactor = 1);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    void DropDatabase(string dbName);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    void TruncateDatabase(string dbName);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    string GetConfigurationDetails();
    
    /// <summary>
    /// Returns a ClientVersion, the same type IsClientCompatible accepts, so a value obtained here
    /// can be passed straight to that check.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(ClientVersion))]
    ClientVersion GetLordarioClientVersion();

    /// <summary>
    /// A job is addressed in one of two ways: by JobID alone (the Orphant operations) or by
    /// ProcessID plus JobID. Status and cancel each exist in both forms. A new job operation should
    /// follow the same pairing so both kinds of job stay reachable.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(JobInfo))]
    JobInfo StatusOfOrphantJob(System.Guid JobID);
    
    /// <summary>
    /// Needs both the ProcessID and the JobID. For a job with no process, StatusOfOrphantJob takes
    /// the JobID alone.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(JobInfo))]
    JobInfo StatusOfJobInProcess(System.Guid ProcessID, System.Guid JobID);
    
    /// <summary>
    /// Cancels one job inside a process. CancelProcess below takes only the ProcessID, and
    /// CancelOrphantJob only a JobID.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    void CancelJobInProcess(System.Guid ProcessID, System.Guid JobID);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    void CancelOrphantJob(System.Guid JobID);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    void CancelProcess(System.Guid ProcessID);

    /// <summary>
    /// Starts work on the signature strings and returns a Guid at once. The output is fetched by
    /// passing a Guid job id to GetReadModuleResult (a flat string array) or
    /// GetReadModuleResultWithSentenceType (strings grouped by StatementType). reasoningRadius
    /// defaults to -1 for C# callers.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(string[]))]
    System.Guid ReadModule(string dbName, string[] signature, int reasoningRadius = -1);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(string[]))]
    string[] GetReadModuleResult(System.Guid JobID);

    /// <summary>
    /// Groups the same job's output by StatementType. Each key holds a List of strings instead of
    /// one combined array.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(StatementType))]
    System.Collections.Generic.Dictionary<StatementType, System.Collections.Generic.List<string>> GetReadModuleResultWithSentenceType(System.Guid JobID);
    
    /// <summary>
    /// ObsoleteAttribute without its error flag only makes the compiler warn callers. The operation
    /// is still exposed on the contract and can still be called.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(string[]))]
    [System.Obsolete("This method is obsolete, use saveChangesEN or saveChangesDL instead.")]
    System.Guid SaveChanges(string dbName, string[] toAddLogic, string[] toDelLogic, bool checkModalities, int bulkUploadPhase = 0);
    
    /// <summary>
    /// Same first four parameters as SaveChanges. Adds an optional defaultNamespace and an optional
    /// pfx2NsLocal dictionary, both null by default, between checkModalities and the end.
    /// bulkUploadPhase therefore sits in a different position than in SaveChangesEN, so positional
    /// calls cannot be switched between the two unchanged.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(string[]))]
    System.Guid SaveChangesDL(string dbName, string[] toAddLogic, string[] toDelLogic, bool checkModalities, string defaultNamespace = null, int bulkUploadPhase = 0, System.Collections.Generic.Dictionary<string, string> pfx2NsLocal = null);
    
    /// <summary>
    /// Has the same parameter list and defaults as the obsolete SaveChanges, so callers of
    /// SaveChanges can move here without changing arguments.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(string[]))]
    System.Guid SaveChangesEN(string dbName, string[] toAddLogic, string[] toDelLogic, bool checkModalities, int bulkUploadPhase = 0);

    /// <summary>
    /// Takes a database name. GetKnowledgeVersionAfterJob below instead takes a Guid, the type the
    /// save calls return.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    long GetKnowledgeVersion(string dbName);

    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    long GetKnowledgeVersionAfterJob(System.Guid jobId);

    /// <summary>
    /// Returns only the Guids of jobs. StatusOfProcess and ActiveStatusOfProcess return full
    /// JobInfo records, and IsProcessCompleted reduces the process to a single bool.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid[]))]
    System.Guid[] ActiveJobsInProcess(System.Guid ProcessID);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid[]))]
    [System.ServiceModel.ServiceKnownType(typeof(JobInfo))]
    [System.ServiceModel.ServiceKnownType(typeof(JobInfo[]))]
    JobInfo[] StatusOfProcess(System.Guid ProcessID);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid[]))]
    [System.ServiceModel.ServiceKnownType(typeof(JobInfo))]
    [System.ServiceModel.ServiceKnownType(typeof(JobInfo[]))]
    JobInfo[] ActiveStatusOfProcess(System.Guid ProcessID);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    bool IsProcessCompleted(System.Guid ProcessID);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(ClientVersion))]
    bool IsClientCompatible(ClientVersion lordarioClientVersion);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    string GetDefaultNamespace(string dbName);
    
    /// <summary>
    /// Returns a Guid, not the answer. The answer comes from GetSparqlQueryGraphAskResult given a
    /// Guid job id.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    System.Guid SparqlQueryGraphAsk(string dbName, string querySelect);
    
    /// <summary>
    /// The result is a nullable bool, so callers must handle null as a third outcome besides true
    /// and false. What null stands for is decided by the service.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Nullable<bool>))]
    System.Nullable<bool> GetSparqlQueryGraphAskResult(System.Guid JobID);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    System.Guid SparqlQueryGraphSelect(string dbName, InputParametersForSparqlQuery inputParams);

    /// <summary>
    /// Dictionary&lt;string, object&gt; is registered as a known type because SparqlResult data
    /// passes through it. Any other runtime type placed in its values would also have to be known
    /// to the serializer.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<string, object>))]
    [System.ServiceModel.ServiceKnownType(typeof(SparqlResult))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    SparqlResult GetSparqlQueryGraphSelectResult(System.Guid JobID);
    
    /// <summary>
    /// Differs from SparqlQueryGraphSelect by the extra outputFormat string. Its result comes back
    /// as a SparqlEndpointResult through GetSparqlQueryEndpointResult.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    System.Guid SparqlQueryEndpoint(string dbName, InputParametersForSparqlQuery inputParams, string outputFormat);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(SparqlEndpointResult))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    SparqlEndpointResult GetSparqlQueryEndpointResult(System.Guid JobID);
    
    /// <summary>
    /// Runs as a single call with no job id and returns the formatted query text directly.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    string FormatSparqlQuery(string dbName, string query);

    /// <summary>
    /// direct defaults to false. The Guid returned is what GetInstancesResult expects as its jobID.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    System.Guid GetInstances(string dbName, string cnlEntityDescription, bool direct = false);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(string[]))]
    string[] GetInstancesResult(System.Guid jobID);
    
    /// <summary>
    /// value is typed object, so the DataContract serializer must already know its runtime type.
    /// Primitives and strings are known, but other types would need a ServiceKnownType entry on
    /// this operation.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    string[] GetInstancesByAttributeFast(string dbName, string attribute, object value);
    
    /// <summary>
    /// Takes several concepts in one call and returns a Dictionary keyed by string with a List of
    /// strings per key. No job id is involved.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>))]
    System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> GetInstancesFast(string dbName, System.Collections.Generic.List<string> concepts, bool direct = false);
    
    /// <summary>
    /// byRole selects which way the lookup runs over rolesOrConcept. roleKind defaults to
    /// RoleKind.Normal for C# callers, and GetRangeOrRole takes the same parameters in the same
    /// order.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>))]
    System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> GetDomainOrRole(string dbName, System.Collections.Generic.List<string> rolesOrConcept, bool byRole, RoleKind roleKind = RoleKind.Normal);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>))]
    System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> GetRangeOrRole(string dbName, System.Collections.Generic.List<string> rolesOrConcept, bool byRole, RoleKind roleKind = RoleKind.Normal);
    
    /// <summary>
    /// The optional flags come in the order includeTopBot, direct. GetSuperConcepts below takes
    /// them as direct, includeTopBot. So GetSuperConceptsFast(db, list, true) sets includeTopBot,
    /// while GetSuperConcepts(db, text, true) sets direct. Use named arguments when calling either
    /// one.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<string>))]
    System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> GetSuperConceptsFast(string dbName, System.Collections.Generic.List<string> entities, bool includeTopBot = false, bool direct = false);
    
    /// <summary>
    /// Flag order is direct then includeTopBot, the reverse of GetSuperConceptsFast. Its Guid goes
    /// to GetSuperConceptsResult.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    System.Guid GetSuperConcepts(string dbName, string cnlEntityDescription, bool direct = false, bool includeTopBot = false);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(string[]))]
    string[] GetSuperConceptsResult(System.Guid jobID);
    
    /// <summary>
    /// Same flag order as GetSuperConceptsFast (includeTopBot, direct), which is the reverse of
    /// GetSubconcepts below. The same caution about positional bool arguments applies.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(string[]))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<string>))]
    System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> GetSubconceptsFast(string dbName, System.Collections.Generic.List<string> concepts, bool includeTopBot = false, bool direct = false);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    System.Guid GetSubconcepts(string dbName, string cnlEntityDescription, bool direct = false, bool includeTopBot = false);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(string[]))]
    string[] GetSubconceptsResult(System.Guid jobID);
    
    /// <summary>
    /// Unlike the concept queries, every parameter here is required: direct, includeTopBot and
    /// entityKind have no defaults.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    System.Guid GetSubProperties(string dbName, string property, bool direct, bool includeTopBot, string entityKind);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(string[]))]
    string[] GetSubPropertiesResult(System.Guid jobID);

    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    System.Guid DescribeProperty(string dbName, string property);
    
    /// <summary>
    /// Each result item is a pair of strings in a List of Tuple, registered as known types for this
    /// operation.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<System.Tuple<string, string>>))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Tuple<string, string>))]
    System.Collections.Generic.List<System.Tuple<string, string>> DescribePropertyResult(System.Guid jobID);
    
    /// <summary>
    /// max caps how many label pairs come back. kindsAndForms is sent as an IEnumerable of string
    /// pairs, which is why that interface type is listed as a known type.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.KeyValuePair<string, string>))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>>))]
    System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> FindLabelsStartingAt(string dbName, string begining, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> kindsAndForms, int max);
    
    /// <summary>
    /// The direct variant takes only instance names. The job-based DescribeInstances below also
    /// takes a propertyName array and returns the same InstanceDescription array through
    /// DescribeInstancesResult.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(string[]))]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<string, string[]>))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<string, object[]>))]
    [System.ServiceModel.ServiceKnownType(typeof(InstanceDescription))]
    InstanceDescription[] DescribeInstancesFast(string dbName, System.Collections.Generic.List<string> instances);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    System.Guid DescribeInstances(string dbName, System.Collections.Generic.List<string> instances, string[] propertyName);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(string[]))]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<string, string[]>))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<string, object[]>))]
    [System.ServiceModel.ServiceKnownType(typeof(InstanceDescription))]
    InstanceDescription[] DescribeInstancesResult(System.Guid jobID);

    /// <summary>
    /// Starts an attribute lookup for the listed entities. Its result is read with
    /// GetAttributesResult, declared further down after the annotation calls, which returns an
    /// object array per key.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(string[]))]
    System.Guid GetAttributes(string dbName, System.Collections.Generic.List<string> cnlEntityDescription, string[] attributeNames);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(string[]))]
    System.Guid GetAnnotationsForSignature(string dbName, System.Collections.Generic.List<string> cnlEntityDescription);
    
    /// <summary>
    /// Returns AnnotationResult items, the same type SaveAnnotations takes for its add and remove
    /// lists. Results can be edited and sent back.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<AnnotationResult>))]
    System.Collections.Generic.List<AnnotationResult> GetAnnotationsForSignatureResult(System.Guid jobId);
    
    /// <summary>
    /// annotationToRemove defaults to null, so a caller that only adds passes one list. The call
    /// returns a Guid rather than completing the save before it returns.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<AnnotationResult>))]
    [System.ServiceModel.ServiceKnownType(typeof(AnnotationResult))]
    System.Guid SaveAnnotations(string dbName, System.Collections.Generic.List<AnnotationResult> annotationToAdd, System.Collections.Generic.List<AnnotationResult> annotationToRemove = null);
    
    /// <summary>
    /// Values come back as object arrays, so each element's runtime type must be one the serializer
    /// knows on both sides.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(object[]))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<string, object[]>))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    System.Collections.Generic.Dictionary<string, object[]> GetAttributesResult(System.Guid jobID);

    /// <summary>
    /// The Guid it returns is read back through GetRolesResult, which maps each key to a string
    /// array.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    System.Guid GetRoles(string dbName, System.Collections.Generic.List<string> cnlEntityDescription, string[] roleNames);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<string, string[]>))]
    System.Collections.Generic.Dictionary<string, string[]> GetRolesResult(System.Guid jobID);
    
    /// <summary>
    /// Job-based counterpart of GetConstraintsFast. Both yield a List of ConstraintResult, one
    /// through GetConstraintsResult and one directly.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    System.Guid GetConstraints(string dbName, System.Collections.Generic.List<string> concept);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<ConstraintResult>))]
    System.Collections.Generic.List<ConstraintResult> GetConstraintsResult(System.Guid jobID);

    /// <summary>
    /// startRule is optional for C# callers. The result, read through GetRuleGraphResult, is a List
    /// of three-string tuples.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    System.Guid GetRuleGraph(string dbName, string startRule = "");
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<System.Tuple<string, string, string>>))]
    System.Collections.Generic.List<System.Tuple<string, string, string>> GetRuleGraphResult(System.Guid jobID);
    
    /// <summary>
    /// Returns the statement list directly with no job. GetStatementsOfType narrows it by a
    /// StatementType, and GetStatementDetails looks up one statement by its text.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    System.Collections.Generic.List<StatementResult> GetStatements(string dbName);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(StatementType))]
    System.Collections.Generic.List<StatementResult> GetStatementsOfType(string dbName, StatementType statementsType);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    StatementResult GetStatementDetails(string dbName, string statement);

    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Guid))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<ConstraintResult>))]
    System.Collections.Generic.List<ConstraintResult> GetConstraintsFast(string dbName, System.Collections.Generic.List<string> descr);

    /// <summary>
    /// Reads one entry as a string. ChangeDatabaseConfiguration below writes several entries at
    /// once from a dictionary of entry to object value.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(Lordario.Configuration.ConfigurationEntry))]
    string GetDatabaseConfiguration(string dbName, Lordario.Configuration.ConfigurationEntry confEntry);
    
    /// <summary>
    /// Values are typed object, so each value's runtime type must serialize through the
    /// DataContract serializer. Several ConfigurationEntry keys can be changed in one call.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(Lordario.Configuration.ConfigurationEntry))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<Lordario.Configuration.ConfigurationEntry, object>))]
    void ChangeDatabaseConfiguration(string dbName, System.Collections.Generic.Dictionary<Lordario.Configuration.ConfigurationEntry, object> configToChange);
    
    /// <summary>
    /// Takes CNL sentence text plus annotations and returns the converted text as a single string.
    /// The parameter named OwlFormat shares its name with its enum type, which C# allows.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(OwlFormat))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<AnnotationResult>))]
    [System.ServiceModel.ServiceKnownType(typeof(AnnotationResult))]
    string ToOwl(string dbName, string cnlSentences, System.Collections.Generic.List<AnnotationResult> annotations, OwlFormat OwlFormat);

    /// <summary>
    /// offset and pageSize are passed on every call here, so paging through results is done by
    /// repeating the call with a larger offset.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    QueryForResult GetQueryForSentence(string dbName, string sentence, int offset, int pageSize);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    QueryForResult GetQueryForFragmentOf(string dbName, StatementType kind, string fragment, int offset, int pageSize);

    /// <summary>
    /// from and till bound the period by DateTimeOffset, and limit caps the number of AgentMessage
    /// items returned.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<AgentMessage>))]
    [System.ServiceModel.ServiceKnownType(typeof(System.DateTimeOffset))]
    System.Collections.Generic.List<AgentMessage> GetAgentsMessages(string dbName, System.DateTimeOffset from, System.DateTimeOffset till, int limit);

    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    void InstallProcessor(string name, string path);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    void UninstallProcessor(string name);
    
    /// <summary>
    /// Parameter order is annotation then annotation_name. GetSubjectByAnnotationName below swaps
    /// them, so GetSubjectByAnnotationValue(db, "x") passes "x" as annotation while
    /// GetSubjectByAnnotationName(db, "x") passes it as annotation_name. language defaults to
    /// Language.ANY in both.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<AnnotationResult>))]
    System.Collections.Generic.List<AnnotationResult> GetSubjectByAnnotationValue(string dbName, string annotation, string annotation_name = null, Language language = Language.ANY);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.List<AnnotationResult>))]
    System.Collections.Generic.List<AnnotationResult> GetSubjectByAnnotationName(string dbName, string annotation_name, string annotation = null, Language language = Language.ANY);

    /// <summary>
    /// Settings are keyed per GraphBackend and sent as a string to object dictionary.
    /// GetGraphDatabaseConfiguration reads the same shape back, and ResetGraphDatabaseConfiguration
    /// takes only the backend.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(Lordario.Configuration.GraphBackend))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<string, object>))]
    void SetGraphDatabaseConfiguration(Lordario.Configuration.GraphBackend graphDb, System.Collections.Generic.Dictionary<string, object> config);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(Lordario.Configuration.GraphBackend))]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.Dictionary<string, object>))]
    System.Collections.Generic.Dictionary<string, object> GetGraphDatabaseConfiguration(Lordario.Configuration.GraphBackend graphDb);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(Lordario.Configuration.GraphBackend))]
    void ResetGraphDatabaseConfiguration(Lordario.Configuration.GraphBackend graphDb);

    /// <summary>
    /// Returns an int. scope defaults to MappingType.Local and overwrite to true for C# callers.
    /// RemoveMapping takes the same dictionary and scope but has no overwrite flag.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(MappingType))]
    int AddMapping(string dbName, System.Collections.Generic.Dictionary<string, string> ns2pfx, MappingType scope = MappingType.Local, bool overwrite = true);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(MappingType))]
    int RemoveMapping(string dbName, System.Collections.Generic.Dictionary<string, string> ns2pfx, MappingType scope = MappingType.Local);
    
    /// <summary>
    /// Clears mappings for one database within one scope, Local unless told otherwise. The other
    /// scope is left as it is.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(MappingType))]
    void RemoveAllMappings(string dbName, MappingType scope = MappingType.Local);
    
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    System.Collections.Generic.HashSet<Mapping> GetAllMappings(string dbName);
    
    /// <summary>
    /// Unlike GetAllMappings, this takes CNL entity strings and returns only the mappings for them,
    /// again as a HashSet of Mapping.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(System.Collections.Generic.HashSet<Mapping>))]
    System.Collections.Generic.HashSet<Mapping> GetMappingsForCnl(string dbName, string[] cnlEntity);

    /// <summary>
    /// The EntKind argument is passed with the IRI, so the same IRI can be converted differently
    /// depending on the kind given.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    [System.ServiceModel.ServiceKnownType(typeof(EntKind))]
    string Iri2Cnl(string dbName, string iri, EntKind type);
    
    /// <summary>
    /// Declared with new so it can carry OperationContract and FaultContract, which the inherited
    /// IDisposable.Dispose cannot. An implementing class with one public Dispose method satisfies
    /// both members.
    /// </summary>
    [System.ServiceModel.FaultContract(typeof(LordarioExceptionFault))]
    [System.ServiceModel.OperationContract()]
    new void Dispose();
  }
  #endregion


}
