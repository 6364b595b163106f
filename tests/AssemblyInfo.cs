using Xunit;

// The test classes run one after another: each logs in as admin, and Welcome.aspx writes that user's
// treeimgs/<user>RoleAccess.XML at every opening, so two logins of one user at once collide on the file.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
