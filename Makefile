# Builds the site's code into src/bin/, where ASP.NET loads it.
SOURCES := $(shell find src -name '*.cs')

src/bin/Site.dll: $(SOURCES)
	mkdir -p src/bin
	mcs -target:library -r:System.Web -r:System.Configuration -out:$@ $(SOURCES)

test: src/bin/Site.dll
	bash tests/run.sh

run: src/bin/Site.dll
	bash start.sh

.PHONY: test run
