/*
 * Maps a resource node to a new strategy object that loads, saves or deletes it. Each table entry
 * pairs a match predicate with a constructor that takes the node's Uri. GetLoadStrategy builds the
 * first loader whose predicate accepts the node. GetSaveStrategy walks the saver rows and, in
 * each, tests either the row's lone entry or the 4.1 or 4.0 member picked from Info;
 * GetDeleteStrategy needs only a Uri. The static constructor registers three Easy Save types once,
 * before any getter runs, and every getter returns null for a node whose Uri is null.
 */
using System;
using System.Linq;

namespace BraraRo.IV.ResourceTree.IO
{
    /// <summary>
    /// Picks the strategy for a resource by each strategy's own static Match, first fit wins:
    /// 4.1 loaders (selected by the header read into Info) before the 4.0 ones (by Uri scheme).
    /// A resource is saved in the format its file has: 4.0 when Prepare found a file without the
    /// 4.1 header, else 4.1; png/jpg textures are written as image files.
    /// </summary>
    public static class ResourceStrategyFactory
    {
        /// <summary>
        /// Runs once, before the first use of the class, so the three types are registered before
        /// any strategy is built here.
        /// </summary>
        static ResourceStrategyFactory()
        {
            // The project's own Easy Save types (ES2's generated init in Unity).
            ES2TypeManager.Register(new EasySaveLoadGuid());
            ES2TypeManager.Register(new EasySaveLoadLight());
            ES2TypeManager.Register(new EasySaveLoadMesh());
        }

        /// <summary>
        /// Pairs a predicate with a factory; the explicit T types each constructor lambda as the
        /// interface, so entries that create different concrete classes fit one array element type.
        /// </summary>
        static Tuple<Predicate<IResourceNode>, Func<Uri, T>> S<T>(Predicate<IResourceNode> match, Func<Uri, T> create)
        {
            return Tuple.Create(match, create);
        }

        /// <summary>
        /// Order decides the result, because lookup takes the first predicate that accepts the
        /// node: each kind tries 4.1 before 4.0 and 4.0_www, and the texture File_4_0 pair comes
        /// before the texture ES_4_0 pair, so a node accepted by both loads with the File strategy.
        /// </summary>
        static readonly Tuple<Predicate<IResourceNode>, Func<Uri, ILoadStrategy>>[] loaders =
        {
            S<ILoadStrategy>(LoadStrategy_Project_ES_4_1.Match, u => new LoadStrategy_Project_ES_4_1(u)),
            S<ILoadStrategy>(LoadStrategy_Project_ES_4_0.Match, u => new LoadStrategy_Project_ES_4_0(u)),
            S<ILoadStrategy>(LoadStrategy_Project_ES_4_0_www.Match, u => new LoadStrategy_Project_ES_4_0_www(u)),
            S<ILoadStrategy>(LoadStrategy_Scene_ES_4_1.Match, u => new LoadStrategy_Scene_ES_4_1(u)),
            S<ILoadStrategy>(LoadStrategy_Scene_ES_4_0.Match, u => new LoadStrategy_Scene_ES_4_0(u)),
            S<ILoadStrategy>(LoadStrategy_Scene_ES_4_0_www.Match, u => new LoadStrategy_Scene_ES_4_0_www(u)),
            S<ILoadStrategy>(LoadStrategy_Animation_ES_4_1.Match, u => new LoadStrategy_Animation_ES_4_1(u)),
            S<ILoadStrategy>(LoadStrategy_Animation_ES_4_0.Match, u => new LoadStrategy_Animation_ES_4_0(u)),
            S<ILoadStrategy>(LoadStrategy_Animation_ES_4_0_www.Match, u => new LoadStrategy_Animation_ES_4_0_www(u)),
            S<ILoadStrategy>(LoadStrategy_Texture_ES_4_1.Match, u => new LoadStrategy_Texture_ES_4_1(u)),
            S<ILoadStrategy>(LoadStrategy_Texture_File_4_0.Match, u => new LoadStrategy_Texture_File_4_0(u)),
            S<ILoadStrategy>(LoadStrategy_Texture_File_4_0_www.Match, u => new LoadStrategy_Texture_File_4_0_www(u)),
            S<ILoadStrategy>(LoadStrategy_Texture_ES_4_0.Match, u => new LoadStrategy_Texture_ES_4_0(u)),
            S<ILoadStrategy>(LoadStrategy_Texture_ES_4_0_www.Match, u => new LoadStrategy_Texture_ES_4_0_www(u)),
            S<ILoadStrategy>(LoadStrategy_Mesh_ES_4_1.Match, u => new LoadStrategy_Mesh_ES_4_1(u)),
            S<ILoadStrategy>(LoadStrategy_Mesh_ES_4_0.Match, u => new LoadStrategy_Mesh_ES_4_0(u)),
            S<ILoadStrategy>(LoadStrategy_Mesh_ES_4_0_www.Match, u => new LoadStrategy_Mesh_ES_4_0_www(u)),
            S<ILoadStrategy>(LoadStrategy_ProjectCusDataTemplate_ES_4_1.Match, u => new LoadStrategy_ProjectCusDataTemplate_ES_4_1(u)),
            S<ILoadStrategy>(LoadStrategy_ProjectCusDataTemplate_ES_4_0.Match, u => new LoadStrategy_ProjectCusDataTemplate_ES_4_0(u)),
            S<ILoadStrategy>(LoadStrategy_ProjectCusDataTemplate_ES_4_0_www.Match, u => new LoadStrategy_ProjectCusDataTemplate_ES_4_0_www(u)),
            S<ILoadStrategy>(LoadStrategy_SceneCusDataTemplate_ES_4_1.Match, u => new LoadStrategy_SceneCusDataTemplate_ES_4_1(u)),
            S<ILoadStrategy>(LoadStrategy_SceneCusDataTemplate_ES_4_0.Match, u => new LoadStrategy_SceneCusDataTemplate_ES_4_0(u)),
            S<ILoadStrategy>(LoadStrategy_SceneCusDataTemplate_ES_4_0_www.Match, u => new LoadStrategy_SceneCusDataTemplate_ES_4_0_www(u)),
            S<ILoadStrategy>(LoadStrategy_ObjectCusDataTemplate_ES_4_1.Match, u => new LoadStrategy_ObjectCusDataTemplate_ES_4_1(u)),
            S<ILoadStrategy>(LoadStrategy_ObjectCusDataTemplate_ES_4_0.Match, u => new LoadStrategy_ObjectCusDataTemplate_ES_4_0(u)),
            S<ILoadStrategy>(LoadStrategy_ObjectCusDataTemplate_ES_4_0_www.Match, u => new LoadStrategy_ObjectCusDataTemplate_ES_4_0_www(u)),
            S<ILoadStrategy>(LoadStrategy_TimelineCusDataTemplate_ES_4_1.Match, u => new LoadStrategy_TimelineCusDataTemplate_ES_4_1(u)),
            S<ILoadStrategy>(LoadStrategy_TimelineCusDataTemplate_ES_4_0.Match, u => new LoadStrategy_TimelineCusDataTemplate_ES_4_0(u)),
            S<ILoadStrategy>(LoadStrategy_TimelineCusDataTemplate_ES_4_0_www.Match, u => new LoadStrategy_TimelineCusDataTemplate_ES_4_0_www(u)),
            S<ILoadStrategy>(LoadStrategy_AnimationCusDataTemplate_ES_4_1.Match, u => new LoadStrategy_AnimationCusDataTemplate_ES_4_1(u)),
            S<ILoadStrategy>(LoadStrategy_AnimationCusDataTemplate_ES_4_0.Match, u => new LoadStrategy_AnimationCusDataTemplate_ES_4_0(u)),
            S<ILoadStrategy>(LoadStrategy_AnimationCusDataTemplate_ES_4_0_www.Match, u => new LoadStrategy_AnimationCusDataTemplate_ES_4_0_www(u)),
        };

        // Pairs of savers: 4.1 first, then 4.0.
        static readonly Tuple<Predicate<IResourceNode>, Func<Uri, ISaveStrategy>>[][] savers =
        {
            new[] { S<ISaveStrategy>(SaveStrategy_Project_ES_4_1.Match, u => new SaveStrategy_Project_ES_4_1(u)), S<ISaveStrategy>(SaveStrategy_Project_ES_4_0.Match, u => new SaveStrategy_Project_ES_4_0(u)) },
            new[] { S<ISaveStrategy>(SaveStrategy_Scene_ES_4_1.Match, u => new SaveStrategy_Scene_ES_4_1(u)), S<ISaveStrategy>(SaveStrategy_Scene_ES_4_0.Match, u => new SaveStrategy_Scene_ES_4_0(u)) },
            new[] { S<ISaveStrategy>(SaveStrategy_Animation_ES_4_1.Match, u => new SaveStrategy_Animation_ES_4_1(u)), S<ISaveStrategy>(SaveStrategy_Animation_ES_4_0.Match, u => new SaveStrategy_Animation_ES_4_0(u)) },
            new[] { S<ISaveStrategy>(r => SaveStrategy_Texture_File_4_0.Match(r) && LoadStrategy_Texture_File_4_0.Match(r), u => new SaveStrategy_Texture_File_4_0(u)) },
            new[] { S<ISaveStrategy>(SaveStrategy_Texture_ES_4_1.Match, u => new SaveStrategy_Texture_ES_4_1(u)), S<ISaveStrategy>(SaveStrategy_Texture_ES_4_0.Match, u => new SaveStrategy_Texture_ES_4_0(u)) },
            new[] { S<ISaveStrategy>(SaveStrategy_Mesh_ES_4_1.Match, u => new SaveStrategy_Mesh_ES_4_1(u)), S<ISaveStrategy>(SaveStrategy_Mesh_ES_4_0.Match, u => new SaveStrategy_Mesh_ES_4_0(u)) },
            new[] { S<ISaveStrategy>(SaveStrategy_ProjectCusDataTemplate_ES_4_1.Match, u => new SaveStrategy_ProjectCusDataTemplate_ES_4_1(u)), S<ISaveStrategy>(SaveStrategy_ProjectCusDataTemplate_ES_4_0.Match, u => new SaveStrategy_ProjectCusDataTemplate_ES_4_0(u)) },
            new[] { S<ISaveStrategy>(SaveStrategy_SceneCusDataTemplate_ES_4_1.Match, u => new SaveStrategy_SceneCusDataTemplate_ES_4_1(u)), S<ISaveStrategy>(SaveStrategy_SceneCusDataTemplate_ES_4_0.Match, u => new SaveStrategy_SceneCusDataTemplate_ES_4_0(u)) },
            new[] { S<ISaveStrategy>(SaveStrategy_ObjectCustomDataTemplate_ES_4_1.Match, u => new SaveStrategy_ObjectCustomDataTemplate_ES_4_1(u)), S<ISaveStrategy>(SaveStrategy_ObjectCustomDataTemplate_ES_4_0.Match, u => new SaveStrategy_ObjectCustomDataTemplate_ES_4_0(u)) },
            new[] { S<ISaveStrategy>(SaveStrategy_TimelineCusDataTemplate_ES_4_1.Match, u => new SaveStrategy_TimelineCusDataTemplate_ES_4_1(u)), S<ISaveStrategy>(SaveStrategy_TimelineCusDataTemplate_ES_4_0.Match, u => new SaveStrategy_TimelineCusDataTemplate_ES_4_0(u)) },
            new[] { S<ISaveStrategy>(SaveStrategy_AnimationCusDataTemplate_ES_4_1.Match, u => new SaveStrategy_AnimationCusDataTemplate_ES_4_1(u)), S<ISaveStrategy>(SaveStrategy_AnimationCusDataTemplate_ES_4_0.Match, u => new SaveStrategy_AnimationCusDataTemplate_ES_4_0(u)) },
        };

        /// <summary>
        /// Returns a fresh loader for the node's Uri, or null when the Uri is null or no predicate
        /// accepts the node.
        /// </summary>
        public static ILoadStrategy GetLoadStrategy(ResourceNode resource)
        {
            // The Uri check comes first, so no predicate sees a node without one; FirstOrDefault
            // stops at the first accepting entry and returns null if none does.
            var fit = resource.Uri == null ? null : loaders.FirstOrDefault(x => x.Item1(resource));
            // Each call constructs a new strategy; nothing is cached between calls.
            return fit == null ? null : fit.Item2(resource.Uri);
        }

        /// <summary>
        /// Unlike loading, only one predicate per two-entry row is tested, the one chosen by is40,
        /// so a node taken as 4.0 is never given a 4.1 saver and the other way round; rows are
        /// tried in table order and the first accepted one wins.
        /// </summary>
        public static ISaveStrategy GetSaveStrategy(ResourceNode resource)
        {
            if (resource.Uri == null)
                return null;
            // A file that Prepare found without the 4.1 header stays a 4.0 file.
            bool is40 = resource.Info != null && resource.Info.state == ResourceState.Unknown && resource.Info.localUri != null;
            // Example: Info.state Unknown with localUri set makes is40 true, so the Scene row
            // tests only SaveStrategy_Scene_ES_4_0.Match; Info null, state Available or Unexist,
            // or localUri null makes is40 false and the 4.1 member is tested.
            foreach (var pair in savers)
            {
                // The texture-file row has one entry, tested whatever is40 is; its predicate also
                // asks LoadStrategy_Texture_File_4_0.Match, and since the row comes before the ES
                // texture row, a node it accepts never reaches the ES texture savers.
                var fit = pair.Length == 1 ? pair[0] : pair[is40 ? 1 : 0];
                if (fit.Item1(resource))
                    return fit.Item2(resource.Uri);
            }
            // Reached when no row's chosen predicate accepts the node.
            return null;
        }

        /// <summary>
        /// Deletion has no format choice: any node with a Uri gets a new DefaultDeleteStrategy.
        /// </summary>
        public static IDeleteStrategy GetDeleteStrategy(ResourceNode resource)
        {
            return resource.Uri == null ? null : new DefaultDeleteStrategy(resource.Uri);
        }
    }
}
