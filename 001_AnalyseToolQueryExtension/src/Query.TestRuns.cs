/*
 * Each method here runs one stored database query and maps its rows into result objects, following
 * the same steps. It looks up the query text in QuerySelector under a group and a name, passing a
 * dictionary that pairs placeholder keys with the caller's arguments. It creates the result
 * object, then hands a reader delegate to ExecuteMesQuery, or to ExecuteProductAnalyseQuery for
 * the one SqlClient query. The delegate reads rows under GlobalToken, calls SetEndTime on each
 * item and then on the container, and always disposes the reader. Any exception is sent to
 * DebugTerminal, and the method then either returns null, when IgnoreThrow is set, or rethrows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AnalyseToolQueryExtension.Objects;
using Oracle.ManagedDataAccess.Client;

namespace AnalyseToolQueryExtension
{
	public partial class Query
	{
		/// <summary>
		/// Builds one EvaTestRunInfo per returned row, in the order the query yields them. The
		/// three numeric columns become float.NaN when null, and the other columns are read as
		/// strings.
		/// </summary>
		public async Task<ArrayResult<EvaTestRunInfo>> GetEvaTestRunInfo(string unitId, string key, string seq)
		{
			// The keys must match the placeholder names in the stored EvaTestRunInfo query text,
			// or those placeholders receive no values.
			string qry = QuerySelector.Get("DefaultQueries", "EvaTestRunInfo", new Dictionary<string, string>
			{
				{ ":unitId", unitId },
				{ ":key", key },
				{ ":seq", seq },
			}, true);

			// The result is created outside the lambda and captured by it, so the delegate fills
			// and returns this same instance.
			ArrayResult<EvaTestRunInfo> rtn = new ArrayResult<EvaTestRunInfo>()
			{
				Name = "EvaTestRunInfo query array"
			};

			try
			{
				// Whatever the delegate returns becomes this method's result, unless
				// ExecuteMesQuery itself throws, which lands in the catch below.
				return await ExecuteMesQuery<ArrayResult<EvaTestRunInfo>>(
					async (cmd) =>
					{
						// GlobalToken is passed both here and to every ReadAsync, so cancelling it
						// can stop the query at execution or between rows.
						OracleDataReader reader = await cmd.ExecuteReaderAsync(GlobalToken);
						try
						{
							// When no rows come back, the loop never runs and the caller gets a
							// container with an empty Values list rather than null.
							while (await reader.ReadAsync(GlobalToken))
							{
								// Indexer columns that are DBNull turn into an empty string
								// through ToString. The numeric columns are checked with IsDBNull
								// first because GetFloat cannot read a null. For example, MIN_VAL
								// null and MAX_VAL 5 give MinValue NaN and MaxValue 5. RESULT is
								// turned into a result value by Converters.StringToUnitResult.
								EvaTestRunInfo sub = new EvaTestRunInfo()
								{
									Name = "EvaTestRunInfo",
									Sequence = reader["ORDER_ID"].ToString(),
									SubSequence = reader["SUB_ORDER_ID"].ToString(),
									Id = reader["TEST_ID"].ToString(),
									Description = reader["DESCRIPTION"].ToString(),
									Value = reader.IsDBNull(reader.GetOrdinal("VALUE")) ? float.NaN : reader.GetFloat(reader.GetOrdinal("VALUE")),
									MinValue = reader.IsDBNull(reader.GetOrdinal("MIN_VAL")) ? float.NaN : reader.GetFloat(reader.GetOrdinal("MIN_VAL")),
									MaxValue = reader.IsDBNull(reader.GetOrdinal("MAX_VAL")) ? float.NaN : reader.GetFloat(reader.GetOrdinal("MAX_VAL")),
									Result = Converters.StringToUnitResult(reader["RESULT"].ToString()),
									ValueType = reader["VALUE_TYPE"].ToString(),
									Attribute = reader["ATTRIBUTE"].ToString(),
									TextInfo = reader["TEST_TEXTINFO"].ToString()
								};
								// Each item gets its end time once its fields are filled, before
								// it is added to the list.
								sub.SetEndTime();

								rtn.Values.Add(sub);
							}

							// The container's end time is set only after the last row has been
							// read, so it covers the whole read.
							rtn.SetEndTime();
							return rtn;
						}
						finally
						{
							// Running in finally, this releases the reader even when a ReadAsync
							// or a column conversion throws partway through.
							reader?.Dispose();
						}
					}, qry);
			}
			catch (Exception e)
			{
				// Only the message is logged. When IgnoreThrow is set, callers receive null and
				// must check for it before using the result.
				DebugTerminal.Send("QueryException : " + e.Message);
				if (DebugTerminal.IgnoreThrow)
					return null;

				// A bare throw keeps the original stack trace for the caller.
				throw;
			}
		}

		/// <summary>
		/// Uses the same placeholders and the same row mapping as GetEvaTestRunInfo, but runs the
		/// EvaFailTestRunInfo query. The container Name is the same text as in that method, so Name
		/// alone does not tell the two results apart.
		/// </summary>
		public async Task<ArrayResult<EvaTestRunInfo>> GetEvaFailTestRunInfo(string unitId, string key, string seq)
		{
			string qry = QuerySelector.Get("DefaultQueries", "EvaFailTestRunInfo", new Dictionary<string, string>
			{
				{ ":unitId", unitId },
				{ ":key", key },
				{ ":seq", seq },
			}, true);

			ArrayResult<EvaTestRunInfo> rtn = new ArrayResult<EvaTestRunInfo>()
			{
				Name = "EvaTestRunInfo query array"
			};

			try
			{
				return await ExecuteMesQuery<ArrayResult<EvaTestRunInfo>>(
					async (cmd) =>
					{
						OracleDataReader reader = await cmd.ExecuteReaderAsync(GlobalToken);
						try
						{
							while (await reader.ReadAsync(GlobalToken))
							{
								EvaTestRunInfo sub = new EvaTestRunInfo()
								{
									Name = "EvaTestRunInfo",
									Sequence = reader["ORDER_ID"].ToString(),
									SubSequence = reader["SUB_ORDER_ID"].ToString(),
									Id = reader["TEST_ID"].ToString(),
									Description = reader["DESCRIPTION"].ToString(),
									Value = reader.IsDBNull(reader.GetOrdinal("VALUE")) ? float.NaN : reader.GetFloat(reader.GetOrdinal("VALUE")),
									MinValue = reader.IsDBNull(reader.GetOrdinal("MIN_VAL")) ? float.NaN : reader.GetFloat(reader.GetOrdinal("MIN_VAL")),
									MaxValue = reader.IsDBNull(reader.GetOrdinal("MAX_VAL")) ? float.NaN : reader.GetFloat(reader.GetOrdinal("MAX_VAL")),
									Result = Converters.StringToUnitResult(reader["RESULT"].ToString()),
									ValueType = reader["VALUE_TYPE"].ToString(),
									Attribute = reader["ATTRIBUTE"].ToString(),
									TextInfo = reader["TEST_TEXTINFO"].ToString()
								};
								sub.SetEndTime();

								rtn.Values.Add(sub);
							}

							rtn.SetEndTime();
							return rtn;
						}
						finally
						{
							reader?.Dispose();
						}
					}, qry);
			}
			catch (Exception e)
			{
				DebugTerminal.Send("QueryException : " + e.Message);
				if (DebugTerminal.IgnoreThrow)
					return null;

				throw;
			}
		}

		/// <summary>
		/// Reads at most the first row. Any further rows are ignored, and with no rows RawValue
		/// keeps whatever StringResult starts with.
		/// </summary>
		public async Task<StringResult> GetEvaGlobalTextInfo(string unitId, string key, string seq)
		{
			string qry = QuerySelector.Get("DefaultQueries", "EvaGlobalTextInfo", new Dictionary<string, string>
			{
				{ ":unitId", unitId },
				{ ":key", key },
				{ ":seq", seq },
			}, true);

			StringResult rtn = new StringResult()
			{
				Name = "EvaGlobalTextInfo query"
			};

			try
			{
				return await ExecuteMesQuery<StringResult>(
					async (cmd) =>
					{
						OracleDataReader reader = await cmd.ExecuteReaderAsync(GlobalToken);
						try
						{
							if (await reader.ReadAsync(GlobalToken))
							{
								// ToString turns a null TXT_INFO into an empty string, so a
								// matched row always yields a string value.
								rtn.RawValue = reader["TXT_INFO"].ToString();
							}

							rtn.SetEndTime();
							return rtn;
						}
						finally
						{
							reader?.Dispose();
						}
					}, qry);
			}
			catch (Exception e)
			{
				DebugTerminal.Send("QueryException : " + e.Message);
				if (DebugTerminal.IgnoreThrow)
					return null;

				throw;
			}
		}

		/// <summary>
		/// This query names its placeholders :runKey and :runSeq, unlike the :key and :seq used by
		/// the other Eva queries, so the stored text must use these names.
		/// </summary>
		public async Task<ArrayResult<EvaTestInfoText>> GetEvaTestInfoText(string unitId, string key, string seq)
		{
			// The key and seq arguments are bound under the run-prefixed placeholder names here.
			string qry = QuerySelector.Get("DefaultQueries", "EvaTestInfoText", new Dictionary<string, string>
			{
				{ ":unitId", unitId },
				{ ":runKey", key },
				{ ":runSeq", seq },
			}, true);

			ArrayResult<EvaTestInfoText> rtn = new ArrayResult<EvaTestInfoText>()
			{
				Name = "EvaTestInfoText query array"
			};

			try
			{
				return await ExecuteMesQuery<ArrayResult<EvaTestInfoText>>(
					async (cmd) =>
					{
						OracleDataReader reader = await cmd.ExecuteReaderAsync(GlobalToken);
						try
						{
							while (await reader.ReadAsync(GlobalToken))
							{
								// Only the step id, description and comment are taken from each
								// row. Every column is read as a string, with nulls becoming
								// empty.
								EvaTestInfoText sub = new EvaTestInfoText()
								{
									Name = "EvaTestInfoText",
									Id = reader["STEP_ID"].ToString(),
									Description = reader["STEP_DESCRIPTION"].ToString(),
									TextInfo = reader["STEP_COMMENT"].ToString()
								};
								sub.SetEndTime();

								rtn.Values.Add(sub);
							}

							rtn.SetEndTime();
							return rtn;
						}
						finally
						{
							reader?.Dispose();
						}
					}, qry);
			}
			catch (Exception e)
			{
				DebugTerminal.Send("QueryException : " + e.Message);
				if (DebugTerminal.IgnoreThrow)
					return null;

				throw;
			}
		}

		/// <summary>
		/// Reads a single header row for a test plan identified by key and seq. With no row, every
		/// field except Name stays at its default.
		/// </summary>
		public async Task<TestPlanHeader> GetTestPlanHeader(string key, string seq)
		{
			string qry = QuerySelector.Get("TestPlanQueries", "Header", new Dictionary<string, string>
			{
				{ ":keyPrt", key },
				{ ":seqKey", seq },
			}, true);

			TestPlanHeader rtn = new TestPlanHeader()
			{
				Name = "TestPlanHeader query"
			};

			try
			{
				return await ExecuteMesQuery<TestPlanHeader>(
					async (cmd) =>
					{
						OracleDataReader reader = await cmd.ExecuteReaderAsync(GlobalToken);
						try
						{
							if (await reader.ReadAsync(GlobalToken))
							{
								rtn.Release = reader["TP_RELEASE"].ToString();
								rtn.Version = reader["TP_VERSION"].ToString();
								// This overwrites the "TestPlanHeader query" label set at
								// construction with TP_NAME, so Name holds the label only when no
								// row was found.
								rtn.Name = reader["TP_NAME"].ToString();
								rtn.Description = reader["TP_DESCRIPTION"].ToString();
								rtn.AccessGroup = reader["ACCESS_GROUP"].ToString();
								rtn.Group = reader["TP_GROUP"].ToString();
							}

							rtn.SetEndTime();
							return rtn;
						}
						finally
						{
							reader?.Dispose();
						}
					}, qry);
			}
			catch (Exception e)
			{
				DebugTerminal.Send("QueryException : " + e.Message);
				if (DebugTerminal.IgnoreThrow)
					return null;

				throw;
			}
		}

		/// <summary>
		/// Maps each parameter row to a TestPlanParameter. Every field is kept as a string,
		/// including TPP_ORDER and TPP_VALUE, so no numeric conversion can fail here.
		/// </summary>
		public async Task<ArrayResult<TestPlanParameter>> GetTestPlanParameters(string key, string seq)
		{
			string qry = QuerySelector.Get("TestPlanQueries", "ParameterValues", new Dictionary<string, string>
			{
				{ ":keyPrt", key },
				{ ":seqKey", seq },
			}, true);

			ArrayResult<TestPlanParameter> rtn = new ArrayResult<TestPlanParameter>()
			{
				Name = "TestPlanParameters query array"
			};

			try
			{
				return await ExecuteMesQuery<ArrayResult<TestPlanParameter>>(
					async (cmd) =>
					{
						OracleDataReader reader = await cmd.ExecuteReaderAsync(GlobalToken);
						try
						{
							while (await reader.ReadAsync(GlobalToken))
							{
								TestPlanParameter sub = new TestPlanParameter()
								{
									Name = "TestPlanParameter",
									Nr = reader["TPP_ORDER"].ToString(),
									Value = reader["TPP_VALUE"].ToString(),
									Parameter = reader["TPP_DESCRIPTION"].ToString(),
									Format = reader["TPP_FORMAT"].ToString()
								};
								sub.SetEndTime();

								rtn.Values.Add(sub);
							}

							rtn.SetEndTime();
							return rtn;
						}
						finally
						{
							reader?.Dispose();
						}
					}, qry);
			}
			catch (Exception e)
			{
				DebugTerminal.Send("QueryException : " + e.Message);
				if (DebugTerminal.IgnoreThrow)
					return null;

				throw;
			}
		}

		/// <summary>
		/// Each step row keeps its order and ids as strings. Only the two limit columns are read as
		/// floats, and a null limit becomes NaN, so a one-sided limit has NaN on the other side.
		/// </summary>
		public async Task<ArrayResult<TestPlanTestStep>> GetTestPlanTestSteps(string key, string seq)
		{
			string qry = QuerySelector.Get("TestPlanQueries", "TestSteps", new Dictionary<string, string>
			{
				{ ":keyPrt", key },
				{ ":seqKey", seq },
			}, true);

			ArrayResult<TestPlanTestStep> rtn = new ArrayResult<TestPlanTestStep>()
			{
				Name = "TestPlanTestSteps query array"
			};

			try
			{
				return await ExecuteMesQuery<ArrayResult<TestPlanTestStep>>(
					async (cmd) =>
					{
						OracleDataReader reader = await cmd.ExecuteReaderAsync(GlobalToken);
						try
						{
							while (await reader.ReadAsync(GlobalToken))
							{
								TestPlanTestStep sub = new TestPlanTestStep()
								{
									Name = "TestPlanTestStep",
									Sequence = reader["TR_ORDER"].ToString(),
									Id = reader["TR_ID"].ToString(),
									StepName = reader["TR_NAME"].ToString(),
									SubSequence = reader["TR_SUB_ID"].ToString(),
									Description = reader["TR_DESCRIPTION"].ToString(),
									DataType = reader["TR_DATATYPE"].ToString(),
									Format = reader["TR_FORMAT"].ToString(),
									Unit = reader["TR_UNIT"].ToString(),
									MinValue = reader.IsDBNull(reader.GetOrdinal("TR_LOW_LIMIT")) ? float.NaN : reader.GetFloat(reader.GetOrdinal("TR_LOW_LIMIT")),
									MaxValue = reader.IsDBNull(reader.GetOrdinal("TR_HIGH_LIMIT")) ? float.NaN : reader.GetFloat(reader.GetOrdinal("TR_HIGH_LIMIT"))
								};
								sub.SetEndTime();

								rtn.Values.Add(sub);
							}

							rtn.SetEndTime();
							return rtn;
						}
						finally
						{
							reader?.Dispose();
						}
					}, qry);
			}
			catch (Exception e)
			{
				DebugTerminal.Send("QueryException : " + e.Message);
				if (DebugTerminal.IgnoreThrow)
					return null;

				throw;
			}
		}

		/// <summary>
		/// Maps each attribute row, together with its group name and description, to a
		/// TestPlanAttribute, with every column read as a string.
		/// </summary>
		public async Task<ArrayResult<TestPlanAttribute>> GetTestPlanAttributes(string key, string seq)
		{
			string qry = QuerySelector.Get("TestPlanQueries", "AttributeValues", new Dictionary<string, string>
			{
				{ ":keyPrt", key },
				{ ":seqKey", seq },
			}, true);

			ArrayResult<TestPlanAttribute> rtn = new ArrayResult<TestPlanAttribute>()
			{
				Name = "TestPlanAttributes query array"
			};

			try
			{
				return await ExecuteMesQuery<ArrayResult<TestPlanAttribute>>(
					async (cmd) =>
					{
						OracleDataReader reader = await cmd.ExecuteReaderAsync(GlobalToken);
						try
						{
							while (await reader.ReadAsync(GlobalToken))
							{
								TestPlanAttribute sub = new TestPlanAttribute()
								{
									Name = "TestPlanAttribute",
									Sequence = reader["AT_ORDER"].ToString(),
									Description = reader["AT_DESCRIPTION"].ToString(),
									Result = reader["AT_RESULT"].ToString(),
									GroupName = reader["GROUP_NAME"].ToString(),
									GroupDescription = reader["GROUP_DESCRIPTION"].ToString()
								};
								sub.SetEndTime();

								rtn.Values.Add(sub);
							}

							rtn.SetEndTime();
							return rtn;
						}
						finally
						{
							reader?.Dispose();
						}
					}, qry);
			}
			catch (Exception e)
			{
				DebugTerminal.Send("QueryException : " + e.Message);
				if (DebugTerminal.IgnoreThrow)
					return null;

				throw;
			}
		}

		/// <summary>
		/// Looks up a single material name using only the :num placeholder, and reads only the
		/// first row.
		/// </summary>
		public async Task<StringResult> GetWipMaterialName(string material)
		{
			string qry = QuerySelector.Get("DefaultQueries", "WipMaterialName", new Dictionary<string, string>
			{
				{ ":num", material },
			}, true);

			StringResult rtn = new StringResult()
			{
				Name = "WipMaterialName query"
			};

			try
			{
				return await ExecuteMesQuery<StringResult>(
					async (cmd) =>
					{
						OracleDataReader reader = await cmd.ExecuteReaderAsync(GlobalToken);
						try
						{
							if (await reader.ReadAsync(GlobalToken))
							{
								// Unlike the TXT_INFO read above, this assigns the raw column
								// object without ToString, so a null column stores DBNull.Value
								// rather than an empty string.
								rtn.RawValue = reader["MATERIAL_NAME"];
							}

							rtn.SetEndTime();
							return rtn;
						}
						finally
						{
							reader?.Dispose();
						}
					}, qry);
			}
			catch (Exception e)
			{
				DebugTerminal.Send("QueryException : " + e.Message);
				if (DebugTerminal.IgnoreThrow)
					return null;

				throw;
			}
		}

		/// <summary>
		/// Does the same lookup as GetWipMaterialName, but runs the PaMaterialName query through
		/// ExecuteProductAnalyseQuery instead of the Oracle path.
		/// </summary>
		public async Task<StringResult> GetProductAnalyseMaterialName(string material)
		{
			string qry = QuerySelector.Get("DefaultQueries", "PaMaterialName", new Dictionary<string, string>
			{
				{ ":num", material },
			}, true);

			StringResult rtn = new StringResult()
			{
				Name = "ProductAnalyseMaterialName query"
			};

			try
			{
				return await ExecuteProductAnalyseQuery<StringResult>(
					async (cmd) =>
					{
						// That executor hands the delegate a SqlClient command, so the reader here
						// is a SqlDataReader rather than an OracleDataReader.
						System.Data.SqlClient.SqlDataReader reader = await cmd.ExecuteReaderAsync(GlobalToken);
						try
						{
							if (await reader.ReadAsync(GlobalToken))
							{
								// As in GetWipMaterialName, the raw column object is stored, so a
								// null column gives DBNull.Value.
								rtn.RawValue = reader["MATERIAL_NAME"];
							}

							rtn.SetEndTime();
							return rtn;
						}
						finally
						{
							reader?.Dispose();
						}
					}, qry);
			}
			catch (Exception e)
			{
				DebugTerminal.Send("QueryException : " + e.Message);
				if (DebugTerminal.IgnoreThrow)
					return null;

				throw;
			}
		}

		/// <summary>
		/// Reads the first row for the unit and attaches lock details only when the row carries a
		/// real lock id.
		/// </summary>
		public async Task<MamaInfo> GetMamaInfo(string unitId)
		{
			string qry = QuerySelector.Get("DefaultQueries", "MamaInfo", new Dictionary<string, string>
			{
				{ ":unitId", unitId },
			}, true);

			MamaInfo rtn = new MamaInfo()
			{
				Name = "MamaInfo query"
			};

			try
			{
				return await ExecuteMesQuery<MamaInfo>(
					async (cmd) =>
					{
						OracleDataReader reader = await cmd.ExecuteReaderAsync(GlobalToken);
						try
						{
							if (await reader.ReadAsync(GlobalToken))
							{
								rtn.UnitId = reader["UNIT_ID"].ToString();
								rtn.UnitIdType = reader["UNIT_ID_TYPE"].ToString();
								rtn.Material = reader["MATERIAL"].ToString();
								rtn.LockId = reader["LOCK_ID"].ToString();

								// A LOCK_ID that is null (read as ""), blank or "0" counts as not
								// locked and leaves LockInfo unset. For example, "0" skips this
								// block, while "17" builds a LockInfoShort with Id "17".
								if (!string.IsNullOrWhiteSpace(rtn.LockId) && rtn.LockId != "0")
								{
									// StepId is always the literal "MAMA" for locks built here.
									// The operator and comment come from the same row.
									rtn.LockInfo = new LockInfoShort()
									{
										Name = "Order LockInfo",
										Id = rtn.LockId,
										StepId = "MAMA",
										Operator = reader["LOCK_OPERATOR"].ToString(),
										Comment = reader["LOCK_COMMENT"].ToString(),
										Created = reader.IsDBNull(reader.GetOrdinal("LOCK_CREATED")) ? null : reader.GetDateTime(reader.GetOrdinal("LOCK_CREATED"))
									};
									// The nested lock object gets its own end time, set before the
									// parent's end time is set below.
									rtn.LockInfo.SetEndTime();
								}
							}

							rtn.SetEndTime();
							return rtn;
						}
						finally
						{
							reader?.Dispose();
						}
					}, qry);
			}
			catch (Exception e)
			{
				DebugTerminal.Send("QueryException : " + e.Message);
				if (DebugTerminal.IgnoreThrow)
					return null;

				throw;
			}
		}
	}
}
