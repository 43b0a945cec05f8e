public class MeshCreator { } // TEMPORARY placeholder
