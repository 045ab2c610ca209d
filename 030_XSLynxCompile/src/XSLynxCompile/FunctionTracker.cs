/*
 * Caches function scripts by name, case-insensitively, keeping a list per name because several
 * scripts can share a name. GetFuncAsync looks first in that cache, then in the shared read-only
 * preset database for each configured preset, then in the optional per-user Storage. Whatever it
 * finds is added to the cache, so later lookups hit it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

using CalteTor;
using BrideVo.Common;
using BrideVo.Common.Data;
using static BrideVo.Common.Preset;
using BrideVo.Common.Script;
using BrideVo.Script;

namespace XSLynxCompile
{
    public class FunctionTracker : IFunctionTracker
    {
        /// <summary>
        /// One static instance is shared by every tracker and opened over the system directory.
        /// </summary>
        public static IStorage PresetStorage { get; set; } = new StorageSqlite()
        {
            WorkingDirectory = GlobalConfig.SystemDir,
            // ReadOnly 必須指定為唯讀，不然會與其他程式打架
            ReadOnly = true
        };

        public string AppId { get; protected set; }
        public string UserId { get; protected set; }
        public ISet<PresetItem> Presets { get; protected set; }
        public IDictionary<string, List<ScriptDoc>> Functions { get; protected set; } = new Dictionary<string, List<ScriptDoc>>(StringComparer.OrdinalIgnoreCase);
        public IStorage Storage { get; set; }
        public EngineMode Mode { get; set; }

        /// <summary>
        /// Storage and Mode are not set here; until Storage is assigned, lookups reach only the
        /// cache and the presets.
        /// </summary>
        public FunctionTracker(GlobalConfig config)
        {
            this.AppId = config.AppID;
            this.UserId = config.UserID;
            this.Presets = config.Preset.Items;
        }

        public async Task<ScriptDoc> GetFuncAsync(string ns, string name)
        {
            ScriptDoc scriptdoc = null;
            // Only the cache is matched against ns, by comparing it to each entry's UserID; the
            // database queries filter by name, or by app, user and name, so a hit with another
            // UserID is still returned and appended.
            if (this.Functions.TryGetValue(name, out var funcs))
            {
                scriptdoc = funcs.FirstOrDefault(s => string.Equals(ns, s.UserID, StringComparison.OrdinalIgnoreCase));
                if (scriptdoc is not null)
                    return scriptdoc;
            }

            {
                // Presets are tried in set order and the first preset holding the name wins; the
                // hit is flagged IsPreset before it is cached.
                foreach (var preset_item in this.Presets)
                {
                    scriptdoc = (await PresetStorage.QueryScriptsAsync(new
                    {
                        Preset = preset_item.Id,
                        Name = name,
                        Type = (int)ScriptType.Function
                    }).ConfigureAwait(false)).FirstOrDefault();
                    if (scriptdoc is not null)
                    {
                        scriptdoc.IsPreset = true;
                        this.Add(scriptdoc);
                        return scriptdoc;
                    }
                }

                if (scriptdoc is null)
                {
                    var storage = this.Storage;

                    if (storage is not null)
                        scriptdoc = (await storage.QueryScriptsAsync(new
                        {
                            AppId = this.AppId,
                            UserId = this.UserId,
                            Name = name,
                            Type = (int)ScriptType.Function
                        }).ConfigureAwait(false)).FirstOrDefault();
                    if (scriptdoc is not null)
                    {
                        this.Add(scriptdoc);
                        return scriptdoc;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Takes a name's whole list whenever its first entry is a LocalRank script; lists created
        /// by Add always hold at least one entry, so FirstOrDefault finds one.
        /// </summary>
        public IEnumerable<ScriptDoc> GetLocalRankList()
            => this.Functions
                .Where(s => s.Value.FirstOrDefault().Scripttype == (int)ScriptType.LocalRank)
                .SelectMany(s => s.Value)
                .ToList();

        /// <summary>
        /// Appends without checking for duplicates, so adding the same script twice leaves two
        /// entries.
        /// </summary>
        public void Add(ScriptDoc fnc)
        {
            if (!this.Functions.TryGetValue(fnc.Name, out var functions))
            {
                this.Functions.Add(fnc.Name, functions = new List<ScriptDoc>());
            }

            functions.Add(fnc);
        }

        public void Add(IEnumerable<ScriptDoc> fncs)
        {
            // GroupBy is case-sensitive but the dictionary is not, so groups "Avg" and "AVG" land
            // in one list: the first group creates it and the second is appended.
            foreach (var group in fncs.GroupBy(f => f.Name))
            {
                if (!this.Functions.TryGetValue(group.Key, out var funcs))
                {
                    this.Functions.Add(group.Key, funcs = new List<ScriptDoc>(group));
                }
                else
                {
                    funcs.AddRange(group);
                }
            }
        }
    }
}
