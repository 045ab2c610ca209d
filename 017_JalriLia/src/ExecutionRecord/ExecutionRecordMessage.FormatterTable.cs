/*
 * Maps each ActionType to a function that turns an execution record's payload into message text.
 * The table is built once, when the static class is first initialized. Its keys must be distinct,
 * because the collection initializer calls Add, and a repeated ActionType would throw and fail
 * type initialization. Each formatter reads members off a dynamic payload, so member names are
 * checked only at runtime.
 */
using System;
using System.Collections.Generic;
using BrideMex.Common.Enums;
using JalriLia.Properties;
using Force.DeepCloner;


namespace JalriLia.ExecutionRecord
{
    public static partial class ExecutionRecordMessage
    {
        /// <summary>
        /// The field is typed with dynamic but built as Func&lt;object, string&gt;. The two are
        /// identity-convertible in C#, so the assignment compiles and the delegates are the same at
        /// runtime. Keys and method names need not match: ATStopCompleted goes to Format_ATStop.
        /// </summary>
        static private readonly Dictionary<ActionType, Func<dynamic, string>> _toMessage = new Dictionary<ActionType, Func<object, string>>()
        {
            { ActionType.ATStart,                       Format_ATStart                          },

            { ActionType.ATStartUI,                     Format_ATStartUI                        },

            { ActionType.ATStartFail,                   Format_ATStartFail                      },

            { ActionType.ATStopCompleted,               Format_ATStop                           },

            { ActionType.ATTerminated,                  Format_ATTerminated                     },

            { ActionType.ATAddSymbols,                  Format_ATAddSymbols                     },

            { ActionType.ATDisconnect,                  Format_ATDisconnect                     },
            { ActionType.ATReconnect,                   Format_ATReconnect                      },


            { ActionType.SymbolStart,                   Format_SymbolStart                      },
            { ActionType.SymbolStartFail,               Format_SymbolStartFail                  },
            { ActionType.SymbolInit,                    Format_SymbolInit                       },

            { ActionType.SOOrder,                       Format_SOOrder                          },
            { ActionType.SOOrderBlocked,                Format_SOOrderBlocked                   },
            { ActionType.SOFilled,                      Format_SOFilled                         },

            { ActionType.SymbolError,                   Format_SymbolError                      },

            { ActionType.SymbolStop,                    Format_SymbolStop                       },

            { ActionType.SymbolAlert,                   Format_SymbolAlert                      },

            { ActionType.SymbolEnterRealTime,           Format_SymbolEnterRealTime              },


            { ActionType.SymbolResetSession,            Format_SymbolResetSession               },

            { ActionType.SymbolResetDay,                Format_SymbolResetDay                   },

            { ActionType.Print,                         Format_Print                            },

            { ActionType.SOOrderIgnored,                Format_SOOrderIgnored                   },

            { ActionType.TradeProcessingSOrderAction,   Format_TradeProcSOrderAction             },

            { ActionType.PlaySound,                     Format_PlaySound                        },

            { ActionType.SymbolRestart,                 Format_SymbolRestart                    },

            { ActionType.SymbolResetPosition,           Format_SymbolResetPosition              },

            { ActionType.RTUpdateStatus,                Format_RTUpdateStatus                   },

            { ActionType.SOCancelAllOrders,             Format_SOCancelAllOrders                },

            { ActionType.SOCancelAllOrdersBlocked,      Format_SOCancelAllOrdersBlocked         },

            { ActionType.SOCancelAllOrdersCompleted,    Format_SOCancelAllOrdersCompleted       },

            { ActionType.SymbolResetPositionSync,       Format_SymbolResetPositionSync          },

            { ActionType.ATTradeDisconnect,             Format_ATTradeDisconnect                },
            { ActionType.ATTradeReconnect,              Format_ATTradeReconnect                 },

            { ActionType.SymbolResetPositionStart,      Format_SymbolResetPositionStart          },

            { ActionType.SymbolResetPositionEnd,        Format_SymbolResetPositionEnd          },

            { ActionType.ResetSymbolPosition,           Format_GetSymbolResetPosition           },
        };

        /// <summary>
        /// Expects a payload that exposes Position and AvgPrice. Because the payload is dynamic, a
        /// payload lacking either member raises a RuntimeBinderException at run time, not a compile
        /// error.
        /// </summary>
        static private string Format_SymbolResetPositionEnd(dynamic dynamic)
        {
            // Position is format argument 0 and AvgPrice is argument 1, so the resource text's {0}
            // and {1} placeholders decide their order and formatting.
            return string.Format(Resource.ExecutionRecord_Fmt_SymbolResetPositionEnd,
                dynamic.Position,
                dynamic.AvgPrice);
        }

        /// <summary>
        /// Bound to ResetSymbolPosition. The payload is never read, so any value, including null,
        /// is accepted.
        /// </summary>
        static private string Format_GetSymbolResetPosition(dynamic dynamic)
        {
            // Returns an empty message, so this action produces no wording when formatted through
            // the table.
            return string.Empty;
        }
    }
}
